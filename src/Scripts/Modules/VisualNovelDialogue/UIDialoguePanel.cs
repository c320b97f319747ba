/*
 * Runs a visual-novel style dialogue panel. On init it locks the player, loads the text and option
 * prefabs, and shows the dialogue whose ID comes from the panel data. Each config dialogue is
 * shown one content line at a time through a single reused DialogueText. After the last line,
 * ShowOptions filters the configured options by quest state, flags and NPC feel, then spawns
 * DialogueOption buttons. GetOptionAction turns each option's key and value string into a closure
 * that sends game commands and then either jumps with ShowDialogueText or finishes with
 * EndDialogue. Arrow and enter input move a shared selection index that is published through
 * TypeEventSystem events.
 */
using System;
using System.Collections.Generic;
using cfg.npc;
using cfg.quest;
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	/// <summary>
	/// Panel that owns the whole dialogue flow. mCurDialogueID, mCurDialogueTextIndex,
	/// mCurDialogueText and the two option counters are shared by every display and option path,
	/// and each path resets or reads them.
	/// </summary>
	public class UIDialoguePanel : UIPanel
	{
		public const string Name = "UIDialoguePanel";

		/// <summary>
		/// Allocated in OnInit and returned with Recycle2Cache in OnClose. Both prefabs are loaded
		/// through it.
		/// </summary>
		ResLoader mResLoader;

		/// <summary>
		/// Container under which the single DialogueText instance is created.
		/// </summary>
		[SerializeField] public RectTransform Pin_DialogueText;
		/// <summary>
		/// Container for spawned option buttons. Its childCount decides whether finishing the last
		/// line may end the dialogue, because a line with options waits for a choice.
		/// </summary>
		[SerializeField] public RectTransform Pin_DialogueOption;

		/// <summary>
		/// Backing field for mData. It is nulled in ClearUIComponents and recreated lazily on the
		/// next read.
		/// </summary>
		private UIDialoguePanelData mPrivateData = null;
		public UIDialoguePanelData Data => mData;

		/// <summary>
		/// The setter also writes mUIData, so the base panel and this class refer to the same data
		/// object.
		/// </summary>
		private UIDialoguePanelData mData
		{
			get
			{
				// Never returns null: when no data is held, a default UIDialoguePanelData is
				// created and stored first.
				return mPrivateData ?? (mPrivateData = new UIDialoguePanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}

		GameObject mPrefab_DialogueText;
		GameObject mPrefab_DialogueOption;

		/// <summary>
		/// Zero means no dialogue has been shown yet. ShowDialogueText skips the end event and end
		/// flag for the previous dialogue in that case.
		/// </summary>
		private int mCurDialogueID;
		/// <summary>
		/// Index into the current dialogue's Contents and Speaker lists. It is reset to 0 by
		/// ShowDialogueText and incremented by NextDialogueText.
		/// </summary>
		private int mCurDialogueTextIndex;
		/// <summary>
		/// Created once by the first ShowDialogueText. Later lines and dialogues reuse it through
		/// NextText.
		/// </summary>
		private DialogueText mCurDialogueText;

		/// <summary>
		/// Set to -1 whenever options are shown, meaning nothing is selected. Up and Down wrap it
		/// within 0..mCurDialogueOptionCount-1.
		/// </summary>
		int mCurDialogueOptionSelectIndex;
		/// <summary>
		/// Incremented as each option object is set up, so each option's index is the count minus
		/// one at that moment.
		/// </summary>
		int mCurDialogueOptionCount;

		MainControls mControls;

		/// <summary>
		/// Sets up panel state, resources and input, then starts the first dialogue.
		/// </summary>
		protected override void OnInit(IUIData uiData = null)
		{
			// A null or differently typed uiData falls back to default panel data. It is assigned
			// through the setter so mUIData matches.
			mData = uiData as UIDialoguePanelData ?? new UIDialoguePanelData();

			if (Player.Instance != null)
			{
				// Player movement stays locked until OnClose unlocks it.
				Player.Instance.LockPlayer(true);
			}

			// Interact tips and pointer pops are cleared on open. OnClose repeats the same
			// clearing.
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();

			mResLoader = ResLoader.Allocate();

			// LoadSync returns at once, so both prefabs exist before ShowDialogueText instantiates
			// them on the next line.
			mPrefab_DialogueText = mResLoader.LoadSync<GameObject>("DialogueText");
			mPrefab_DialogueOption = mResLoader.LoadSync<GameObject>("DialogueOption");
			// IsShowDaily only has an effect on the first dialogue. Only the FirstText branch of
			// ShowDialogueText appends the daily quest options.
			ShowDialogueText(mData.DialogueID, mData.IsShowDaily);

			// A new input wrapper starts disabled. The callbacks passed to DialogueText enable it,
			// and ShowOptions enables the navigation actions once options exist.
			mControls = new MainControls();
			mControls.UI.Exit.performed += OnExitPerformed;
			mControls.UI.Up.performed += OnUpPerformed;
			mControls.UI.Down.performed += OnDownPerformed;
			mControls.UI.Enter.performed += OnEnterPerformed;
		}

		protected override void OnOpen(IUIData uiData = null)
		{
		}

		protected override void OnShow()
		{
		}

		protected override void OnHide()
		{
		}

		/// <summary>
		/// Undoes OnInit: unlocks the player, clears tips and pops, and releases input and the
		/// resource loader.
		/// </summary>
		protected override void OnClose()
		{
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(false);
			}

			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();

			// Disabled before disposal, then nulled so no later code reuses the disposed wrapper.
			mControls.Disable();
			mControls.Dispose();
			mControls = null;

			// Recycle2Cache returns the loader's resources to the pool. The field is nulled
			// because the loader must not be used after this.
			mResLoader.Recycle2Cache();
			mResLoader = null;
		}

		/// <summary>
		/// Exit leaves the dialogue immediately. It sends the exit event with the current dialogue
		/// ID, opens the escape menu and closes this panel.
		/// </summary>
		void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Unsubscribes first, so another Exit press while the panel is closing does not send
			// the exit event twice.
			mControls.UI.Exit.performed -= OnExitPerformed;

			TypeEventSystem.Global.Send(new UIDialoguePanelEvent_ExitDialogue() { DialogueID = mCurDialogueID });

			UIKit.OpenPanel<UIEscMenuPanel>();

			CloseSelf();
		}

		/// <summary>
		/// Advances the selection and wraps past the end to 0. With 3 options, index 2 becomes 3,
		/// which is greater than 2, so it becomes 0. From -1, nothing selected, it becomes 0.
		/// </summary>
		private void OnUpPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mCurDialogueOptionSelectIndex++;

			if (mCurDialogueOptionSelectIndex > mCurDialogueOptionCount - 1)
			{
				mCurDialogueOptionSelectIndex = 0;
			}

			// The panel only publishes the new index as an event; it does not touch the option
			// objects itself.
			TypeEventSystem.Global.Send(new UIDialoguePanelEvent_SwitchOption() { Index = mCurDialogueOptionSelectIndex });
		}

		/// <summary>
		/// Moves the selection the other way and wraps below 0 to the last option. With 3 options,
		/// 0 becomes -1 and then 2. From the unselected -1 it becomes -2, which also wraps to 2.
		/// </summary>
		private void OnDownPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			mCurDialogueOptionSelectIndex--;

			if (mCurDialogueOptionSelectIndex < 0)
			{
				mCurDialogueOptionSelectIndex = mCurDialogueOptionCount - 1;
			}

			TypeEventSystem.Global.Send(new UIDialoguePanelEvent_SwitchOption() { Index = mCurDialogueOptionSelectIndex });
		}

		private void OnEnterPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
		{
			// Sends the current index, which is still -1 if Up or Down has not been pressed since
			// the options appeared.
			TypeEventSystem.Global.Send(new UIDialoguePanelEvent_EnterOption() { Index = mCurDialogueOptionSelectIndex });
		}

		/// <summary>
		/// Picks the icon sprite name for an option from its type. Story options take their quest
		/// ID from the first comma-separated field of value. Type None and any unlisted type return
		/// an empty name.
		/// </summary>
		string GetOptionIconName(cfg.dialogue.DialogueOptionType dialogueOptionType, string key, string value)
		{
			string iconName = "";

			switch (dialogueOptionType)
			{
				case cfg.dialogue.DialogueOptionType.Default:
					iconName = "UI_Common_TuBiao_DuiHua";
					break;
				case cfg.dialogue.DialogueOptionType.Story:
					iconName = GetQuestIconName(value.Split(',')[0]);
					break;
				case cfg.dialogue.DialogueOptionType.Battle:
					iconName = "UI_Common_TuBiao_ZhanDou";
					break;
				case cfg.dialogue.DialogueOptionType.None:
					break;
			}

			return iconName;
		}

		/// <summary>
		/// Picks a quest icon name. With player quest data, InProgress gets one icon and CanTurnIn
		/// gets one per quest type; other statuses keep the initial name. Without quest data, the
		/// config entry's type picks between two names.
		/// </summary>
		string GetQuestIconName(string questID)
		{
			string iconName = "UI_Common_TuBiao_DuiHua_GanTanHao_ZhuXian";

			QuestData questData = Game.Interface.SendQuery(new Query_QuestData() { QuestID = questID });

			if (questData != null)
			{
				switch (questData.Status)
				{
					case (int)QuestStatus.InProgress:
						iconName = "UI_Common_TuBiao_DuiHua_WenHao";
						break;
					case (int)QuestStatus.CanTurnIn:
						switch (questData.GetInfoData().Type)
						{
							case QuestType.Main:
								iconName = "UI_Common_TuBiao_DuiHua_WenHao_ZhuXian";
								break;
							case QuestType.Side:
								iconName = "UI_Common_TuBiao_DuiHua_WenHao_ZhiXian";
								break;
							case QuestType.Daily:
								iconName = "UI_Common_TuBiao_DuiHua_WenHao_RiChang";
								break;
						}

						break;
				}
			}
			else
			{
				// int.Parse throws FormatException if questID is not numeric. This branch also
				// assumes the quest exists in TbQuest.
				iconName = Game.Interface.GetModel<ConfigModel>().GetTable().TbQuest.DataMap[int.Parse(questID)].Type == QuestType.Main ?
				"UI_Common_TuBiao_DuiHua_GanTanHao_ZhuXian" : "UI_Common_TuBiao_DuiHua_GanTanHao_ZhiXian";
			}

			return iconName;
		}

		/// <summary>
		/// Builds the closure run when an option is chosen, from the option's key and value string.
		/// An empty key or an unrecognised key returns null. For several keys the value is split
		/// and parsed here, so a malformed value fails while options are being built, not when one
		/// is chosen.
		/// </summary>
		System.Action GetOptionAction(string key, string value)
		{
			System.Action OptionAction = null;

			cfg.dialogue.Dialogue dialogueInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBDialogue.DataMap[mCurDialogueID];
			// The speaker of the current line is resolved now and captured by the closures. A
			// Speaker entry of -1 means the NPC from the panel data.
			int npcID = dialogueInfo.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : dialogueInfo.Speaker[mCurDialogueTextIndex];

			if (string.IsNullOrEmpty(key))
			{
				return null;
			}

			if (key == "next_dialogue")
			{
				OptionAction = () =>
				{
					// For next_dialogue the whole value is the target dialogue ID.
					ShowDialogueText(int.Parse(value));
				};
			}
			else if (key == "battle")
			{
				OptionAction = () =>
				{
					// The panel and text close right after this. The battle check and entry
					// therefore run one frame later on a global action, not one bound to this
					// panel.
					ActionKit.DelayFrame(1, () =>
					{
						if (Game.Interface.GetSystem<BattleSystem>().CanBattleRepeat(int.Parse(value)))
						{
							Game.Interface.SendCommand(new Command_EnterBattle() { BattleID = int.Parse(value) });
						}
					}).StartGlobal();

					mCurDialogueText.CloseSelf();
					CloseSelf();
				};
			}
			else if (key == "add_item")
			{
				OptionAction = () =>
				{
					// Value format is "itemID,count". For example, "10,3" adds three of item 10
					// before the dialogue ends.
					string[] v = value.Split(',');
					Game.Interface.SendCommand(new Command_AddInventoryIntoBag() { ItemID = int.Parse(v[0]), Count = int.Parse(v[1]) });
					EndDialogue();
				};
			}
			else if (key == "preview_quest")
			{
				OptionAction = () =>
				{
					// Value format is "questID,defaultDialogueID,activeDialogueID". GetQuestJumpID
					// picks between the two dialogue IDs.
					ShowDialogueText(GetQuestJumpID(value));
				};
			}
			else if (key == "accept_quest")
			{
				OptionAction = () =>
				{
					// Uses the npcID captured when the options were built, so the quest is tied to
					// that line's speaker.
					Game.Interface.SendCommand(new Command_AcceptQuest() { QuestID = int.Parse(value), NpcID = npcID });
					EndDialogue();
				};
			}
			else if (key == "turn_in_quest")
			{
				// Value format is "questID" or "questID,nextDialogueID". With one field the
				// dialogue ends after turn-in; with two it continues at the given dialogue.
				string[] p = value.Split(',');
				OptionAction = () =>
				{
					Game.Interface.SendCommand(new Command_TurnInQuest() { QuestID = p[0] });
					if (p.Length < 2)
					{
						EndDialogue();
					}
					else
					{
						ShowDialogueText(int.Parse(p[1]));
					}
				};
			}
			else if (key == "sleep")
			{
				OptionAction = () =>
				{
					mCurDialogueText.CloseSelf();
					CloseSelf();

					// The value is hours, converted to seconds. For example, "1.5" gives 1.5 ×
					// 3600 = 5400 seconds.
					Game.Interface.SendCommand(new Command_Sleep() { Duration = float.Parse(value) * 60 * 60, Text = "你休息了一段时间".Localized() });
				};
			}
			else if (key == "game_over")
			{
				OptionAction = () =>
				{
					mCurDialogueText.CloseSelf();
					CloseSelf();

					// Both the text and the panel are closed before the game over panel opens with
					// its localized title.
					UIGameOverPanelData overpanelData = new UIGameOverPanelData()
					{
						TitleText = "Due to your inappropriate behavior, you have lost the opportunity to further your studies at Jinyue University.".Localized(),
					};

					UIKit.OpenPanel<UIGameOverPanel>(overpanelData);
				};
			}
			else if (key == "transfer")
			{
				// Value format is "sceneName,roomName,x,y". It is split only inside the closure,
				// so a malformed value fails only when this option is chosen.
				string v = value;
				OptionAction = () =>
				{
					string[] p = v.Split(',');
					ActionKit.DelayFrame(1, () =>
					{
						// The last position is recorded before the scene change is requested, both
						// inside the same delayed global action that runs after this panel has
						// closed.
						Game.Interface.SendCommand(new Command_SetPlayerLastPosition()
						{
							LastSceneName = p[0],
							LastRoomName = p[1],
							CurrutScenePositionX = float.Parse(p[2]),
							CurrutScenePositionY = float.Parse(p[3]),
							IntoConstructionID = ""
						});
						Game.Interface.SendCommand(new Command_ChangeScene() { NextSceneName = p[0] });
					}).StartGlobal();

					mCurDialogueText.CloseSelf();
					CloseSelf();
				};
			}
			else if (key == "pet_recover")
			{
				OptionAction = () =>
				{
					// Recovers the team's pets, then continues at the dialogue ID held in value.
					Game.Interface.SendCommand(new Command_RecoverAllWithPlayerPet());
					ShowDialogueText(int.Parse(value));
				};
			}
			else if (key == "give_gift")
			{
				OptionAction = () =>
				{
					// Only the text closes here. After 0.25 s, bound to this panel, the item menu
					// opens. Picking an item continues the dialogue and leaving the menu ends it.
					mCurDialogueText.CloseSelf();

					ActionKit.Delay(0.25f, () =>
					{
						UIKit.OpenPanel<UIItemMenuPanel>(new UIItemMenuPanelData()
						{
							UseItemAction = (inventoryItemData) =>
							{
								// If the speaker has no NpcGift entry, the dialogue ends with no
								// gift command sent.
								NpcGift npcGift = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList.Find(n => n.Id == npcID);
								if (npcGift == null)
								{
									EndDialogue();
									return;
								}

								int index = npcGift.GiftEffect.FindIndex(d => d.ItemId == inventoryItemData.ItemID);
								// An item with no matching GiftEffect falls back to
								// DefaultDialogueId and sends an empty effect string. Exactly one
								// item is given either way.
								ShowDialogueText(index == -1 ? npcGift.DefaultDialogueId : npcGift.GiftEffect[index].DialogueId);

								Game.Interface.SendCommand(new Command_GiveGift()
								{
									InventoryItemData = inventoryItemData,
									Count = 1,
									EffectStr = index != -1 ? npcGift.GiftEffect[index].EffectStr : "",
									NpcID = npcID
								});
							},
							ExitAction = () =>
							{
								EndDialogue();
							}
						});
					}).Start(this);
				};
			}
			else if (key == "get_gift")
			{
				// Value format is "rewardID,successDialogueID,alreadyClaimedDialogueID", parsed
				// when the option is built.
				string[] v = value.Split(',');
				int rewardID = int.Parse(v[0]);
				int succeedDialogueID = int.Parse(v[1]);
				int unsucceedDialogueID = int.Parse(v[2]);

				OptionAction = () =>
				{
					// A reward ID already in DailyGiftRecord is not granted again, and the second
					// dialogue is shown instead.
					if (!Game.Interface.GetModel<PlayerModel>().DailyGiftRecord.Contains(rewardID))
					{
						Game.Interface.SendCommand(new Command_GetGift() { RewardID = rewardID });
						ShowDialogueText(succeedDialogueID);
						return;
					}

					ShowDialogueText(unsucceedDialogueID);
				};
			}
			else if (key == "sleep_all_day")
			{
				OptionAction = () =>
				{
					mCurDialogueText.CloseSelf();
					CloseSelf();

					DateSystem sys = Game.Interface.GetSystem<DateSystem>();
					// Sleeps through the rest of a 24-hour span measured from DateSystem.DayTime,
					// plus 7 hours, minus one second. For example, DayTime 72000 gives 86400 −
					// 72000 + 25200 − 1 = 39599 seconds.
					float todaySleepSecond = (float)(TimeSpan.FromHours(24) - TimeSpan.FromSeconds(sys.DayTime)).TotalSeconds + 7 * 60 * 60 - 1;
					Game.Interface.SendCommand(new Command_Sleep()
					{
						Duration = todaySleepSecond,
						Text = "你休息了一段时间".Localized()
					});
				};
			}
			else if (key == "take_main_pet")
			{
				// Value format is "questID,rewardID". The quest is turned in, the reward is
				// granted, and the reward ID selects the value written to the main adversary pet
				// flag.
				string[] p = value.Split(',');
				OptionAction = () =>
				{
					Game.Interface.SendCommand(new Command_TurnInQuest() { QuestID = p[0] });

					int rewardID = int.Parse(p[1]);
					Game.Interface.SendCommand(new Command_GetReward() { RewardID = rewardID });
					// Reward IDs other than the three listed grant the reward but leave the flag
					// unchanged.
					switch (rewardID)
					{
						case 10026:
							Game.Interface.SendCommand(new Command_SetGameStateFlag<int>()
							{
								Flag = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								DefaultValue = 10035
							});
							break;
						case 10027:
							Game.Interface.SendCommand(new Command_SetGameStateFlag<int>()
							{
								Flag = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								DefaultValue = 10036
							});
							break;
						case 10028:
							Game.Interface.SendCommand(new Command_SetGameStateFlag<int>()
							{
								Flag = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								Key = ConfigModel.Flag_PlayerModel_MainAdversaryPetID,
								DefaultValue = 10025
							});
							break;
					}

					EndDialogue();
				};
			}
			else if (key == "wishing")
			{
				// Value format has five fields: cost, not-enough-money dialogue ID, reward ID,
				// battle ID and nothing-happened dialogue ID. All are parsed when the option is
				// built.
				string[] v = value.Split(',');
				int costAmount = int.Parse(v[0]);
				int noMoneyDialogueID = int.Parse(v[1]);
				int rewardID = int.Parse(v[2]);
				int battleID = int.Parse(v[3]);
				int nothingDialogueID = int.Parse(v[4]);

				OptionAction = () =>
				{
					Command_Wishing command = new Command_Wishing()
					{
						CostAmount = costAmount,
						RewardID = rewardID,
						BattleID = battleID
					};
					Game.Interface.SendCommand(command);

					// Result is read right after SendCommand, so the branch relies on the command
					// filling in Result during that call.
					switch (command.Result)
					{
						case WishingResult.NotEnoughMoney:
							ShowDialogueText(noMoneyDialogueID);
							break;
						case WishingResult.NothingHappened:
							ShowDialogueText(nothingDialogueID);
							break;
						case WishingResult.GotReward:
							EndDialogue();
							break;
						// For TriggerBattle no dialogue call is made here, and the panel is left
						// as it is.
						case WishingResult.TriggerBattle:
							break;
					}
				};
			}
			else if (key == "reading")
			{
				OptionAction = () =>
				{
					// Reading, dining and training share one pattern: fewer than 100 coins shows a
					// fixed refusal dialogue; otherwise the command is sent and a fixed follow-up
					// dialogue is shown.
					if (Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin }) < 100)
					{
						ShowDialogueText(101342);
						return;
					}

					Game.Interface.SendCommand(new Command_Reading());
					ShowDialogueText(101341);
				};
			}
			else if (key == "dining")
			{
				OptionAction = () =>
				{
					if (Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin }) < 100)
					{
						ShowDialogueText(101263);
						return;
					}

					Game.Interface.SendCommand(new Command_Dining());
					ShowDialogueText(101262);
				};
			}
			else if (key == "training")
			{
				OptionAction = () =>
				{
					if (Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin }) < 100)
					{
						ShowDialogueText(100987);
						return;
					}

					Game.Interface.SendCommand(new Command_TrainingPet());
					ShowDialogueText(100986);
				};
			}
			else if (key == "open_shop")
			{
				// Only the first comma-separated field, the shop ID, is used.
				string[] v = value.Split(',');
				int shopID = int.Parse(v[0]);

				OptionAction = () =>
				{
					// The text closes first. After 0.25 s the shop opens, and leaving the shop
					// ends the dialogue.
					mCurDialogueText.CloseSelf();

					ActionKit.Delay(0.25f, () =>
					{
						UIKit.OpenPanel<UIShopPanel>(new UIShopPanelData()
						{
							ShopID = shopID,
							ExitAction = () =>
							{
								EndDialogue();
							}
						});
					}).Start(this);
				};
			}
			else if (key == "set_shop")
			{
				int nextDialogueID = int.Parse(value);
				// The shop comes from the NpcGift entry of the panel's NpcID, not from the
				// resolved speaker, and is looked up when the option is built.
				int shopID = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpcGift.DataList.Find(n => n.Id == mData.NpcID).PersonalShopId;

				OptionAction = () =>
				{
					// The amount travels in DefaultValue, the same way adopt_pet passes a negative
					// amount to spend coins.
					Game.Interface.SendCommand(new Command_IncrementStateFlag<int>()
					{
						Flag = ConfigModel.Flag_PlayerModel_Coin,
						Key = ConfigModel.Flag_PlayerModel_Coin,
						DefaultValue = 50
					});
					TypeEventSystem.Global.Send(new TakeItemEvent()
					{
						ItemID = 10055,
						Count = 50
					});
					Game.Interface.SendCommand(new Command_UpdateScoreData()
					{
						ScoreKey = "get_rent",
						ScoreValue = 1
					});
					Game.Interface.SendCommand(new Command_SetUpStall() { ShopID = shopID });
					ShowDialogueText(nextDialogueID);
				};
			}
			else if (key == "end_dialogue")
			{
				OptionAction = () =>
				{
					EndDialogue();
				};
			}
			else if (key == "give_item")
			{
				// Value format is "itemID,count,successDialogueID,failDialogueID", parsed when the
				// option is built.
				string[] v = value.Split(',');
				int itemID = int.Parse(v[0]);
				int count = int.Parse(v[1]);
				int trueDialogueID = int.Parse(v[2]);
				int falseDialogueID = int.Parse(v[3]);

				OptionAction = () =>
				{
					mCurDialogueText.CloseSelf();

					ActionKit.Delay(0.25f, () =>
					{
						UIKit.OpenPanel<UIItemMenuPanel>(new UIItemMenuPanelData()
						{
							UseItemAction = (inventoryItemData) =>
							{
								// The chosen item must match the ID and have at least count units.
								// For example, with count 2, an item stack of 1 leads to the fail
								// dialogue. Only on success is count removed from the stack.
								if (inventoryItemData.ItemID == itemID &&
									inventoryItemData.Count >= count)
								{
									Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(inventoryItemData, -count);
									ShowDialogueText(trueDialogueID);
								}
								else
								{
									ShowDialogueText(falseDialogueID);
								}
							},
							ExitAction = () =>
							{
								EndDialogue();
							}
						});
					}).Start(this);
				};
			}
			else if (key == "adopt_pet")
			{
				OptionAction = () =>
				{
					// 3000 coins are checked and then subtracted through an increment of -3000
					// before the adoption command.
					if (Game.Interface.SendQuery(new Query_GetGameStateFlag<int>() { Key = ConfigModel.Flag_PlayerModel_Coin }) >= 3000)
					{
						Game.Interface.SendCommand(new Command_IncrementStateFlag<int>()
						{
							Flag = ConfigModel.Flag_PlayerModel_Coin,
							Key = ConfigModel.Flag_PlayerModel_Coin,
							DefaultValue = -3000
						});

						Game.Interface.SendCommand(new Command_AdoptPet());
						EndDialogue();
					}
					else
					{
						ShowDialogueText(100987);
					}
				};
			}
			else if (key == "join_point_race")
			{
				OptionAction = () =>
				{
					// Fewer than three team pets shows the dialogue in value. Otherwise input is
					// disabled and the text closed, and the join command runs 0.25 s later on a
					// global action. This panel is not closed here.
					if (Game.Interface.SendQuery(new Query_GetTeamPetDatas()).Count < 3)
					{
						ShowDialogueText(int.Parse(value));
					}
					else
					{
						ActionKit.Delay(0.25f, () =>
						{
							Game.Interface.SendCommand(new Command_JoinPointRace());
						}).StartGlobal();

						mControls.Disable();
						mCurDialogueText.CloseSelf();
					}
				};
			}
			else if (key == "join_elimination_race")
			{
				OptionAction = () =>
				{
					if (Game.Interface.SendQuery(new Query_GetTeamPetDatas()).Count < 3)
					{
						ShowDialogueText(int.Parse(value));
					}
					else
					{
						ActionKit.Delay(0.25f, () =>
						{
							Game.Interface.SendCommand(new Command_JoinEliminationRace());
						}).StartGlobal();

						mControls.Disable();
						mCurDialogueText.CloseSelf();
					}
				};
			}
			else if (key == "upgrade_score_title")
			{
				OptionAction = () =>
				{
					// The confirm panel's text is two localized lines joined by a newline.
					string d = "确认提升职级吗？".Localized();
					d += "\n";
					d += "（每学期一度的竞技大会只能在当前学期完成）".Localized();

					UIKit.OpenPanel<UICommonConfirmPanel>(new UICommonConfirmPanelData()
					{
						TipsText = d,
						ConfirmAction = (confirm) =>
						{
							// Both answers end the dialogue. Only a confirmation also sends the
							// upgrade command, after EndDialogue has scheduled its delayed close.
							if (confirm)
							{
								EndDialogue();
								Game.Interface.SendCommand(new Command_UpgradeScoreTitle());
							}
							else
							{
								EndDialogue();
							}
						}
					});

					// Input and text are shut while the confirm panel is open. The confirm
					// callback then ends the dialogue.
					mControls.Disable();
					mCurDialogueText.CloseSelf();
				};
			}

			return OptionAction;
		}

		/// <summary>
		/// Splits "questID,defaultDialogueID,activeDialogueID". It returns the active ID when the
		/// player's quest is InProgress or CanTurnIn, and the default ID when the quest is absent
		/// or in any other state. For example, "5,100,200" gives 200 while quest 5 is in progress
		/// and 100 otherwise.
		/// </summary>
		int GetQuestJumpID(string key)
		{
			string[] p = key.Split(',');
			PlayerModel playerModel = Game.Interface.GetModel<PlayerModel>();

			int id = int.Parse(p[1]);

			int index = playerModel.QuestDatas.FindIndex(d => d.ConfigID == int.Parse(p[0]));

			if (index != -1)
			{
				if (playerModel.QuestDatas[index].Status == (int)QuestStatus.InProgress ||
					playerModel.QuestDatas[index].Status == (int)QuestStatus.CanTurnIn)
				{
					id = int.Parse(p[2]);
				}
			}

			return id;
		}

		/// <summary>
		/// Starts a dialogue at its first line. Before switching, the previous dialogue, if any,
		/// gets its end event and its per-dialogue end flag.
		/// </summary>
		void ShowDialogueText(int dialogueID, bool ShowDailyQuestOptions = false)
		{
			if (mCurDialogueID != 0)
			{
				TypeEventSystem.Global.Send(new UIDialoguePanelEvent_EndDialogue() { DialogueID = mCurDialogueID });

				// The flag key is the base flag name, an underscore and the dialogue ID, the same
				// key EndDialogue writes.
				Game.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
				{
					Flag = ConfigModel.Flag_PlayerModel_Dialogue_End,
					Key = $"{ConfigModel.Flag_PlayerModel_Dialogue_End}_{mCurDialogueID}",
					DefaultValue = true
				});
			}

			mCurDialogueID = dialogueID;
			mCurDialogueTextIndex = 0;

			cfg.dialogue.Dialogue dialogueInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBDialogue.DataMap[mCurDialogueID];
			// A Speaker entry of -1 means the panel's NpcID. The resulting ID must exist in TBNpc,
			// or the lookup below fails.
			int npcID = dialogueInfo.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : dialogueInfo.Speaker[mCurDialogueTextIndex];
			cfg.npc.Npc npc = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];

			// Sent for the speaker of the first line every time a dialogue starts, including jumps
			// between dialogues.
			Game.Interface.SendCommand(new Command_DailyNpcFeel()
			{
				NpcID = npc.Id
			});

			List<string> contentsValues = new List<string>();
			string contentsKeys = dialogueInfo.ContentsKey;
			// Each comma-separated ContentsKey fills the format argument at its position.
			// Splitting an empty string gives one empty key, which GetContentsKeyValue resolves to
			// an empty string.
			string[] p = contentsKeys.Split(',');
			foreach (string key in p)
			{
				contentsValues.Add(GetContentsKeyValue(key));
			}

			// For example, the template "Hi {0}" with ContentsKey "PlayerName" shows the stored
			// player name in place of {0}.
			string text = string.Format(dialogueInfo.Contents[mCurDialogueTextIndex].Localized(), contentsValues.ToArray());
			// A dialogue with a single content line is last from the start, so its options come
			// right after the first line.
			bool isLast = mCurDialogueTextIndex >= dialogueInfo.Contents.Count - 1 ? true : false;
			bool haveOption = dialogueInfo.OptionsKeys.Count > 0 ? true : false;

			if (mCurDialogueText == null)
			{
				// The first dialogue creates the text object with FirstText. Later dialogues reuse
				// it through NextText, and only this first branch appends the daily quest options.
				mCurDialogueText = mPrefab_DialogueText.InstantiateWithParent(Pin_DialogueText).GetComponent<DialogueText>();
				// The first callback enables input and, on the last line, builds the options. The
				// second callback advances a line, or on the last line ends the dialogue unless
				// options are waiting.
				mCurDialogueText.FirstText(npc.Name.Localized(), npc.Id, text, () =>
				{
					mControls.Enable();

					if (isLast)
					{
						ShowOptions(dialogueInfo);

						if (ShowDailyQuestOptions)
						{
							ShowAcceptDailyQuestOptions(dialogueInfo);
							ShowTurnInDailyQuestOptions(dialogueInfo);
							ShowInProgressDailyQuestOptions(dialogueInfo);
						}
					}
				}, () =>
				{
					if (!isLast)
					{
						NextDialogueText();
						return;
					}

					// Spawned options mean the player must choose one, so finishing the line must
					// not end the dialogue.
					if (Pin_DialogueOption.childCount > 0)
						return;

					EndDialogue();
				}, isLast, haveOption);
			}
			else
			{
				mCurDialogueText.NextText(npc.Name.Localized(), npc.Id, text, () =>
				{
					mControls.Enable();

					if (isLast)
					{
						ShowOptions(dialogueInfo);
					}
				}, () =>
				{
					if (!isLast)
					{
						NextDialogueText();
						return;
					}

					if (Pin_DialogueOption.childCount > 0)
						return;

					EndDialogue();
				}, isLast, haveOption);
			}

			// Sent after the text object has been given the new line.
			TypeEventSystem.Global.Send(new UIDialoguePanelEvent_StartDialogue() { DialogueID = mCurDialogueID });
		}

		/// <summary>
		/// Rebuilds the option list for the current dialogue. OptionTypes, OptionsKeys,
		/// OptionsValues, OptionsTexts and OptionFeel are parallel lists indexed by i, and options
		/// filtered out consume no index.
		/// </summary>
		void ShowOptions(cfg.dialogue.Dialogue info)
		{
			mCurDialogueOptionCount = 0;

			Pin_DialogueOption.DestroyChildren();
			for (int i = 0; i < info.OptionTypes.Count; i++)
			{
				// A preview_quest option is hidden once its quest is completed.
				if (info.OptionsKeys[i] == "preview_quest")
				{
					string[] p = info.OptionsValues[i].Split(',');
					QuestData questData = Game.Interface.SendQuery(new Query_QuestData() { QuestID = p[0] });
					if (questData != null &&
						questData.Status == (int)QuestStatus.Completed)
					{
						continue;
					}
				}

				if (info.OptionsKeys[i] == "preview_quest")
				{
					string[] p = info.OptionsValues[i].Split(',');
					// It is also hidden when the quest cannot be accepted.
					if (!Game.Interface.SendQuery(new Query_CanAcceptQuest() { QuestID = int.Parse(p[0]) }))
					{
						continue;
					}
				}

				if (info.OptionsKeys[i] == "preview_quest")
				{
					string[] p = info.OptionsValues[i].Split(',');
					QuestData questData = Game.Interface.SendQuery(new Query_QuestData() { QuestID = p[0] });

					// A zero dialogue field hides the option. The first clause covers the case in
					// which GetQuestJumpID would fall back to the default ID. The second hides it
					// whenever the quest has any data and the active ID is zero.
					if ((int.Parse(p[1]) == 0 && (questData == null || (questData.Status != (int)QuestStatus.InProgress && questData.Status != (int)QuestStatus.CanTurnIn))) ||
						(int.Parse(p[2]) == 0 && questData != null))
					{
						continue;
					}
				}

				if (info.OptionsKeys[i] == "turn_in_quest")
				{
					string[] p = info.OptionsValues[i].Split(',');
					QuestData questData = Game.Interface.SendQuery(new Query_QuestData() { QuestID = p[0] });

					// turn_in_quest appears only while the quest is CanTurnIn.
					if (questData == null || questData.Status != (int)QuestStatus.CanTurnIn)
					{
						continue;
					}
				}

				if (info.OptionsKeys[i] == "upgrade_score_title")
				{
					// upgrade_score_title appears only when the school-year upgrade flag is true.
					bool upgrade = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>() { Key = ConfigModel.Flag_PlayerModel_SchoolYearCanUpgrade });

					if (!upgrade)
					{
						continue;
					}
				}

				int npcID = info.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : info.Speaker[mCurDialogueTextIndex];
				cfg.npc.Npc npc = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];
				var npcFeel = Game.Interface.SendQuery(new Query_NpcFeel() { NpcID = npcID });
				// The option shows only when its required feel is at most the speaker's current
				// feel. For example, a requirement of 2 with feel 3 shows it, and a requirement of
				// 4 hides it.
				if ((int)info.OptionFeel[i] <= npcFeel.Item1)
				{
					mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s) =>
					{
						// Counting inside the setup gives the surviving options contiguous indices
						// 0, 1, 2 and so on, which match the wrapped selection index.
						mCurDialogueOptionCount++;

						DialogueOption dialogueOption = s.GetComponent<DialogueOption>();
						string iconName = GetOptionIconName(info.OptionTypes[i], info.OptionsKeys[i], info.OptionsValues[i]);

						string textEx = info.OptionsTexts[i].Localized();

						// Built once per spawned option. A null action, from an unknown key, still
						// disables navigation and clears the options when chosen.
						System.Action optionAction = GetOptionAction(info.OptionsKeys[i], info.OptionsValues[i]);
						System.Action onSelect = () =>
						{
							// Navigation is turned off before the action runs, so further presses
							// cannot address options that are about to be destroyed.
							mControls.UI.Up.Disable();
							mControls.UI.Down.Disable();
							mControls.UI.Enter.Disable();

							optionAction?.Invoke();

							Pin_DialogueOption.DestroyChildren();
						};

						dialogueOption.Init(mCurDialogueOptionCount - 1, iconName, textEx, onSelect);
					});
				}
			}

			// Forces the layout to update now, so the container's size reflects the newly added
			// options in this frame.
			LayoutRebuilder.ForceRebuildLayoutImmediate(Pin_DialogueOption.GetComponent<RectTransform>());

			// With no options, navigation stays disabled and the selection index is left
			// unchanged.
			if (mCurDialogueOptionCount == 0)
				return;

			mCurDialogueOptionSelectIndex = -1;
			mControls.UI.Up.Enable();
			mControls.UI.Down.Enable();
			mControls.UI.Enter.Enable();
		}

		/// <summary>
		/// Appends one option per daily pool entry for this NPC after the regular options,
		/// continuing the same count. Choosing it shows a request line, then a single option that
		/// accepts the quest and ends the dialogue.
		/// </summary>
		void ShowAcceptDailyQuestOptions(cfg.dialogue.Dialogue info)
		{
			int npcID = info.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : info.Speaker[mCurDialogueTextIndex];

			List<DailyQuestData> dailyQuestDatas = Game.Interface.GetModel<PlayerModel>().DailyQuestPool.FindAll(d => d.NpcID == npcID);

			foreach (DailyQuestData dailyQuest in dailyQuestDatas)
			{
				Quest questConfig = Game.Interface.GetModel<ConfigModel>().GetTable().TbQuest.Get(dailyQuest.QuestConfigID);

				mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s) =>
				{
					mCurDialogueOptionCount++;

					DialogueOption dialogueOption = s.GetComponent<DialogueOption>();
					string iconName = "UI_Common_TuBiao_DuiHua_GanTanHao_RiChang";
					string textEx = $"[{"每日".Localized()}] {questConfig.Title.Localized()}";

					cfg.npc.Npc speaker = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];
					string content = "我这里有些小忙，你有空帮我吗？".Localized();

					System.Action onSelect = () =>
					{
						mControls.UI.Up.Disable();
						mControls.UI.Down.Disable();
						mControls.UI.Enter.Disable();

						// Resetting the count before rebuilding gives the lone confirm option
						// index 0.
						mCurDialogueOptionCount = 0;
						Pin_DialogueOption.DestroyChildren();
						mCurDialogueText.NextText(speaker.Name.Localized(), speaker.Id, content, () =>
						{
							mControls.Enable();

							mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s2) =>
							{
								mCurDialogueOptionCount++;
								s2.GetComponent<DialogueOption>().Init(mCurDialogueOptionCount - 1, iconName, "没问题".Localized(), () =>
								{
									mControls.UI.Up.Disable();
									mControls.UI.Down.Disable();
									mControls.UI.Enter.Disable();

									// Accepts with the captured daily quest's config ID and the
									// resolved NPC, then closes the dialogue.
									Game.Interface.SendCommand(new Command_AcceptQuest() { QuestID = dailyQuest.QuestConfigID, NpcID = npcID });
									Debug.Log($"AcceptQuest: {dailyQuest.QuestConfigID}, {npcID}");

									Pin_DialogueOption.DestroyChildren();
									EndDialogue();
								});
							});

							LayoutRebuilder.ForceRebuildLayoutImmediate(Pin_DialogueOption.GetComponent<RectTransform>());

							if (mCurDialogueOptionCount == 0)
							{
								return;
							}

							mCurDialogueOptionSelectIndex = -1;
							mControls.UI.Up.Enable();
							mControls.UI.Down.Enable();
							mControls.UI.Enter.Enable();
						}, () =>
						{

						}, true, false);
					};

					dialogueOption.Init(mCurDialogueOptionCount - 1, iconName, textEx, onSelect);
				});
			}
		}

		/// <summary>
		/// Appends one option per daily quest of this NPC that is ready to turn in. Choosing it
		/// shows a reward line, then a single thank-you option that turns the quest in and ends the
		/// dialogue.
		/// </summary>
		void ShowTurnInDailyQuestOptions(cfg.dialogue.Dialogue info)
		{
			int npcID = info.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : info.Speaker[mCurDialogueTextIndex];

			PlayerModel model = Game.Interface.GetModel<PlayerModel>();

			// Keeps quests for this NPC that are CanTurnIn, have config info, and are of type
			// Daily.
			bool NpcFilter(QuestData q)
			{
				if (q.NpcID != npcID)
				{
					return false;
				}

				if (q.Status != (int)QuestStatus.CanTurnIn)
				{
					return false;
				}

				Quest quest = q.GetInfoData();

				if (quest == null)
					return false;

				if (quest.Type != QuestType.Daily)
				{
					return false;
				}

				return true;
			}

			List<QuestData> turnInQuestDatas = model.QuestDatas.FindAll(NpcFilter);

			foreach (QuestData questData in turnInQuestDatas)
			{
				Quest questConfig = questData.GetInfoData();

				mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s) =>
				{
					mCurDialogueOptionCount++;

					DialogueOption dialogueOption = s.GetComponent<DialogueOption>();
					string iconName = "UI_Common_TuBiao_DuiHua_WenHao_RiChang";
					string textEx = $"[{"每日".Localized()}] {questConfig.Title.Localized()}";

					cfg.npc.Npc speaker = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];
					string content = "你做得很好，这是你的奖励！".Localized();

					System.Action onSelect = () =>
					{
						mControls.UI.Up.Disable();
						mControls.UI.Down.Disable();
						mControls.UI.Enter.Disable();

						mCurDialogueOptionCount = 0;
						Pin_DialogueOption.DestroyChildren();
						mCurDialogueText.NextText(speaker.Name.Localized(),
						speaker.Id,
						content,
						() =>
						{
							mControls.Enable();
							mCurDialogueOptionCount = 0;
							Pin_DialogueOption.DestroyChildren();
							mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s2) =>
							{
								mCurDialogueOptionCount++;
								s2.GetComponent<DialogueOption>().Init(mCurDialogueOptionCount - 1, iconName, "谢谢".Localized(), () =>
								{
									mControls.UI.Up.Disable();
									mControls.UI.Down.Disable();
									mControls.UI.Enter.Disable();

									// Both the command and QuestSystem.TurnInQuest are called with
									// the quest's runtime ID.
									Game.Interface.SendCommand(new Command_TurnInQuest() { QuestID = questData.ID });
									Game.Interface.GetSystem<QuestSystem>().TurnInQuest(questData.ID);

									Pin_DialogueOption.DestroyChildren();
									EndDialogue();
								});
							});

							LayoutRebuilder.ForceRebuildLayoutImmediate(Pin_DialogueOption.GetComponent<RectTransform>());

							if (mCurDialogueOptionCount == 0)
							{
								return;
							}

							mCurDialogueOptionSelectIndex = -1;
							mControls.UI.Up.Enable();
							mControls.UI.Down.Enable();
							mControls.UI.Enter.Enable();
						}, () =>
						{

						}, true, false);
					};

					dialogueOption.Init(mCurDialogueOptionCount - 1, iconName, textEx, onSelect);
				});
			}
		}

		/// <summary>
		/// Appends one option per in-progress daily quest of this NPC. Choosing it shows a progress
		/// line, and that line's first callback offers a single option that ends the dialogue.
		/// </summary>
		void ShowInProgressDailyQuestOptions(cfg.dialogue.Dialogue info)
		{
			int npcID = info.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : info.Speaker[mCurDialogueTextIndex];

			PlayerModel model = Game.Interface.GetModel<PlayerModel>();

			// Same filter as the turn-in list, except that the status must be InProgress.
			bool NpcFilter(QuestData q)
			{
				if (q.NpcID != npcID)
				{
					return false;
				}

				if (q.Status != (int)QuestStatus.InProgress)
				{
					return false;
				}

				Quest quest = q.GetInfoData();

				if (quest == null)
					return false;

				if (quest.Type != QuestType.Daily)
				{
					return false;
				}

				return true;
			}

			List<QuestData> inProgressQuestData = model.QuestDatas.FindAll(NpcFilter);

			foreach (QuestData questData in inProgressQuestData)
			{
				Quest questConfig = questData.GetInfoData();

				mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s) =>
				{
					mCurDialogueOptionCount++;

					DialogueOption dialogueOption = s.GetComponent<DialogueOption>();
					string iconName = "UI_Common_TuBiao_DuiHua_WenHao";
					string textEx = $"[{"每日".Localized()}] {questConfig.Title.Localized()}";

					cfg.npc.Npc speaker = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];
					string content = "委托你的事情进行的如何了？".Localized();

					// Here onSelect is the first callback of NextText, not an option handler. It
					// builds the lone closing option after the progress line.
					System.Action onSelect = () =>
					{
						mControls.Enable();
						mCurDialogueOptionCount = 0;
						Pin_DialogueOption.DestroyChildren();
						mPrefab_DialogueOption.InstantiateWithParent(Pin_DialogueOption).Self((s2) =>
						{
							mCurDialogueOptionCount++;
							s2.GetComponent<DialogueOption>().Init(mCurDialogueOptionCount - 1, "UI_Common_TuBiao_DuiHua", "在做了，我晚点再来。".Localized(), () =>
							{
								mControls.UI.Up.Disable();
								mControls.UI.Down.Disable();
								mControls.UI.Enter.Disable();

								Pin_DialogueOption.DestroyChildren();
								EndDialogue();
							});
						});

						LayoutRebuilder.ForceRebuildLayoutImmediate(Pin_DialogueOption.GetComponent<RectTransform>());

						if (mCurDialogueOptionCount == 0)
						{
							return;
						}

						mCurDialogueOptionSelectIndex = -1;
						mControls.UI.Up.Enable();
						mControls.UI.Down.Enable();
						mControls.UI.Enter.Enable();
					};

					// This is the handler of the listed option. It clears the options and shows
					// the progress line, whose first callback is onSelect.
					System.Action optionAction = () =>
					{
						mControls.UI.Up.Disable();
						mControls.UI.Down.Disable();
						mControls.UI.Enter.Disable();

						mCurDialogueOptionCount = 0;
						Pin_DialogueOption.DestroyChildren();
						mCurDialogueText.NextText(speaker.Name.Localized(),
						speaker.Id,
						content, onSelect, () =>
						{

						}, true, false);
					};

					dialogueOption.Init(mCurDialogueOptionCount - 1, iconName, textEx, optionAction);
				});
			}
		}

		/// <summary>
		/// Shows the next content line of the current dialogue. Input stays disabled until the text
		/// object's first callback enables it again.
		/// </summary>
		void NextDialogueText()
		{
			mControls.Disable();

			mCurDialogueTextIndex++;

			cfg.dialogue.Dialogue dialogueInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBDialogue.DataMap[mCurDialogueID];
			// The speaker is re-resolved for every line, so one dialogue can switch speakers
			// between lines.
			int npcID = dialogueInfo.Speaker[mCurDialogueTextIndex] == -1 ? mData.NpcID : dialogueInfo.Speaker[mCurDialogueTextIndex];
			cfg.npc.Npc npc = Game.Interface.GetModel<ConfigModel>().GetTable().TBNpc.DataMap[npcID];

			string text = $"{dialogueInfo.Contents[mCurDialogueTextIndex]}".Localized();
			// For example, with 3 content lines, index 2 is the last, and only then are the
			// options built.
			bool isLast = mCurDialogueTextIndex >= dialogueInfo.Contents.Count - 1 ? true : false;

			mCurDialogueText.NextText(npc.Name.Localized(), npc.Id, text, () =>
			{
				mControls.Enable();

				if (isLast)
				{
					ShowOptions(dialogueInfo);
				}
			}, () =>
			{
				if (!isLast)
				{
					NextDialogueText();
					return;
				}

				if (Pin_DialogueOption.childCount > 0)
					return;

				EndDialogue();
			}, isLast, false);
		}

		/// <summary>
		/// Ends the dialogue. The text closes now; 0.25 s later, bound to this panel, the panel
		/// closes, the escape menu opens, and the end flag and end event are sent.
		/// </summary>
		void EndDialogue()
		{
			// The ID is captured before the delay, so the flag and event name the dialogue being
			// ended even if mCurDialogueID changes in the meantime.
			int dialogueID = mCurDialogueID;

			mCurDialogueText.CloseSelf();

			ActionKit.Delay(0.25f, () =>
			{
				CloseSelf();
				UIKit.OpenPanel<UIEscMenuPanel>();
				Game.Interface.SendCommand(new Command_SetGameStateFlag<bool>()
				{
					Flag = ConfigModel.Flag_PlayerModel_Dialogue_End,
					Key = $"{ConfigModel.Flag_PlayerModel_Dialogue_End}_{dialogueID}",
					DefaultValue = true
				});
				TypeEventSystem.Global.Send(new UIDialoguePanelEvent_EndDialogue() { DialogueID = dialogueID });
			}).Start(this);
		}

		/// <summary>
		/// Resolves one content placeholder key. Only PlayerName has a value; every other key gives
		/// an empty string.
		/// </summary>
		string GetContentsKeyValue(string contentsKey)
		{
			if (contentsKey == "PlayerName")
			{
				return Game.Interface.SendQuery(new Query_GetGameStateFlag<string>() { Key = ConfigModel.Flag_PlayerModel_Name });
			}

			return "";
		}

		/// <summary>
		/// Drops the serialized containers and the data. The mData setter also clears mUIData, and
		/// the getter recreates default data if anything reads it afterwards.
		/// </summary>
		protected override void ClearUIComponents()
		{
			Pin_DialogueText = null;
			Pin_DialogueOption = null;
			
			mData = null;
		}
	}
}
