/*
 * Drives the pet management screen. On init it stops game time, locks the player, loads the slot
 * and icon prefabs, and builds one clickable slot per team, storage-box and working position, plus
 * one button per storage tag. Clicking a slot selects it and fills the detail area through
 * UpdatePetInfo. Clicking a tag either drops the pet held by the pointer into that tag's first
 * free box slot, or switches which tag the box slots display. Selection state lives in mPetSlots
 * and mCurIndex, and the manage-skill sort event reads them to find the selected pet. Exiting
 * undoes the pause and lock and returns to the escape menu.
 */
using System;
using System.Collections.Generic;
using cfg.pet;
using QFramework;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIPetManagerPanel : UIPanel
	{
		private ResLoader mResLoader;
		private GameObject mPetSlotPrefab;
		private GameObject mBoxTagPrefab;
		private GameObject mManageSkillIconPrefab;
		private GameObject mBattleSkillIPrefab;
		private GameObject mBuffIconPrefab;
		/// <summary>
		/// Storage tag the box slots currently show. UpdateTagList sets it to the first tag, and
		/// box slot click handlers read it at click time, so they follow tag switches.
		/// </summary>
		private string mCurTag;
		/// <summary>
		/// Filled in build order: team slots first, then box slots, then working slots. mCurIndex
		/// is a position in this list.
		/// </summary>
		private List<btn_PetSlot> mPetSlots;
		private int mCurIndex;
		protected override void OnInit(IUIData uiData = null)
		{
			// A missing or wrong-typed uiData falls back to fresh data. The mData setter also
			// stores the value in the base mUIData.
			mData = uiData as UIPetManagerPanelData ?? new UIPetManagerPanelData();
			// Freezes the player and stops game time while the panel is open; OnExitPerformed
			// reverses both.
			Player.Instance.LockPlayer(true);
			Game.Interface.SendCommand<Command_SetTimeSwitch>(new Command_SetTimeSwitch { On = false });
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();

			Pointer.Instance.HideAllPop();
			mControls = new MainControls();
			mControls.Enable();
			mControls.UI.Exit.performed += OnExitPerformed;
			
			mResLoader = ResLoader.Allocate();
			mPetSlotPrefab = mResLoader.LoadSync<GameObject>("btn_PetSlot");
			mBoxTagPrefab = mResLoader.LoadSync<GameObject>("btn_BoxTag");
			mManageSkillIconPrefab = mResLoader.LoadSync<GameObject>("img_ManageSkillIcon");
			mBattleSkillIPrefab = mResLoader.LoadSync<GameObject>("img_BattleSkillI");
			mBuffIconPrefab = mResLoader.LoadSync<GameObject>("BuffIcon");
			mPetSlots = new List<btn_PetSlot>();
			// Order matters here. UpdateTagList must run before UpdateBoxInfo, which copies
			// mCurTag into each box slot. UpdateTeamInfo runs first so that index 0 of mPetSlots
			// is the first team slot, which is selected below. This needs at least one team slot
			// and at least one tag.
			UpdateTeamInfo();
			UpdateTagList();
			UpdateBoxInfo();
			UpdateWorkingInfo();
			mPetSlots[0].Select();
			img_Coin.GetComponentInChildren<Text>().text = Game.Interface.GetModel<PlayerModel>().Coin.ToString();
			
			// Keeps the coin label current; only changes flagged as the player's coin count are
			// shown.
			TypeEventSystem.Global.Register<GameStateChangedEvent>(e =>
			{
				if (e.Flag == ConfigModel.Flag_PlayerModel_Coin)
				{
					img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);

			// Reorders the manage skills of the pet in the currently selected slot, using that
			// slot's data as the target.
			TypeEventSystem.Global.Register<PetManageSkillSortChangeEvent>(eventData =>
			{
				Game.Interface.SendCommand<Command_ChangePetManageSkillSort>(new Command_ChangePetManageSkillSort{PetData=mPetSlots[mCurIndex].mData, PrevIndex = eventData.PrevIndex, NextIndex = eventData.NextIndex});
			}).UnRegisterWhenGameObjectDestroyed(gameObject);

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

		protected override void OnClose()
		{
			// Returns loaded assets to the cache. After this mResLoader is null, so UpdatePetInfo
			// can no longer load sprites or models.
			mResLoader.Recycle2Cache();
			mResLoader = null;
			mPetSlots = null;
			
			// Disposes the input actions created in OnInit.
			mControls.Disable();
			mControls.Dispose();
		}

		/// <summary>
		/// Clears the highlight on every slot, highlights the given one and records its position.
		/// If the slot is not in mPetSlots, IndexOf makes mCurIndex -1.
		/// </summary>
		public void ResetSelect(btn_PetSlot btn_PetSlot)
		{
			foreach (var  b in mPetSlots)
			{
				b.SwitchSelect(false);
			}
			btn_PetSlot.SwitchSelect(true);

			mCurIndex = mPetSlots.IndexOf(btn_PetSlot);
		}
		
		/// <summary>
		/// Creates Pet_MaxTeamCount slots under TeamList for pets travelling with the player. Each
		/// click selects its slot and shows the pet at that index, or a blank detail area when the
		/// slot is empty.
		/// </summary>
		public void UpdateTeamInfo()
		{
			for (int i = 0; i < ConfigModel.Pet_MaxTeamCount; i++)
			{
				mPetSlotPrefab.InstantiateWithParent(TeamList)
					.Self(s =>
					{
						var petSlot = s.GetComponent<btn_PetSlot>();
						petSlot.LocationStatus = LocationStatus.WithPlayer;
						petSlot.Tag = "";
						petSlot.SlotIndex = i;
						petSlot.Refresh();
						mPetSlots.Add(petSlot);
						
						// Copies the loop counter so the click handler, which runs later, keeps
						// this slot's own index.
						var index = i;
						petSlot.OnClick = () =>
						{
							ResetSelect(petSlot);
							Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "",
								index, out var data);
							UpdatePetInfo(data == null ? "" : data.ID);
						};
					});
			}
		}

		/// <summary>
		/// Same as the team slots, but placed under BoxList for stored pets and tagged with the
		/// current mCurTag.
		/// </summary>
		public void UpdateBoxInfo()
		{
			for (int i = 0; i < ConfigModel.Pet_MaxBoxCount; i++)
			{
				mPetSlotPrefab.InstantiateWithParent(BoxList)
					.Self(s =>
					{
						var petSlot = s.GetComponent<btn_PetSlot>();
						petSlot.LocationStatus = LocationStatus.Stored;
						petSlot.Tag = mCurTag;
						petSlot.SlotIndex = i;
						petSlot.Refresh();
						mPetSlots.Add(petSlot);
						var index = i;
						petSlot.OnClick = () =>
						{
							ResetSelect(petSlot);
							
							// Reads mCurTag when clicked, not when built, so after a tag switch
							// the same slot shows the pet at that index in the new tag.
							Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, mCurTag, "",
								index, out var data);
							UpdatePetInfo(data == null ? "" : data.ID);
						};
					});
			}
		}

		public void UpdateWorkingInfo()
		{
			// The working slot count is queried again on each loop check.
			for (int i = 0; i < Game.Interface.SendQuery<int>(new Query_MaxWorkingCount()); i++)
			{
				mPetSlotPrefab.InstantiateWithParent(sv_WorkList.content)
					.Self(s =>
					{
						var petSlot = s.GetComponent<btn_PetSlot>();
						petSlot.LocationStatus = LocationStatus.WorkInBase;
						petSlot.Tag = "";
						petSlot.SlotIndex = i;
						petSlot.Refresh();
						mPetSlots.Add(petSlot);
						var index = i;
						petSlot.OnClick = () =>
						{
							ResetSelect(petSlot);
							Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.WorkInBase, "", "",
								index, out var data);
							UpdatePetInfo(data == null ? "" : data.ID);
						};
					});
			}
		}

		/// <summary>
		/// Creates one button per storage tag. A click while the pointer holds a pet stores it in
		/// the first empty slot of that tag's box, leaving mCurTag and the displayed box unchanged;
		/// if every slot is full, the pointer keeps the pet. A click without a pointer pet makes
		/// that tag current.
		/// </summary>
		public void UpdateTagList()
		{
			Game.Interface.GetSystem<PetSystem>().GetAllTag(out var tags);
			for (int i = 0; i < tags.Count; i++)
			{
				mBoxTagPrefab.InstantiateWithParent(Tag)
					.Self(s =>
					{
						s.GetComponentInChildren<Text>().text = tags[i];
						var index = i;
						s.GetComponent<Button>().onClick.AddListener(() =>
						{
							Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "", "", 0, out var pointerPet);
							//如果指针有宠物
							if (pointerPet != null)
							{
								// Example: with slots 0 and 1 taken and slot 2 empty, the pet gets
								// this tag and SlotIndex 2, then the pointer releases it.
								for (int slot=0;slot<ConfigModel.Pet_MaxBoxCount;slot++)
								{
									Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, tags[index], "", slot, out var petData);

									if (petData == null)
									{
										pointerPet.Status = (int)LocationStatus.Stored;
										pointerPet.Tag = tags[index];
										pointerPet.SlotIndex = slot;
										
										Pointer.Instance.ReleasePet();
										
										break;
									}
								}
								
								// Re-clicks the highlighted box slot so the detail area is
								// refreshed.
								for (int j=0;j<BoxList.childCount;j++)
								{
									if (BoxList.GetChild(j).GetComponent<btn_PetSlot>().img_Selected.enabled)
									{
										BoxList.GetChild(j).GetComponent<Button>().onClick.Invoke();
									}
								}
								return;
							}

							mCurTag = tags[index];
							// Rebinds every existing box slot to the new tag instead of recreating
							// them. It then re-clicks the highlighted one so the detail area shows
							// the pet now at that position.
							for (int j = 0; j < BoxList.childCount; j++)
							{
								var slot = BoxList.GetChild(j).GetComponent<btn_PetSlot>();
								slot.LocationStatus = LocationStatus.Stored;
								slot.Tag = mCurTag;
								slot.SlotIndex = j;
								slot.Refresh();
								if (slot.img_Selected.enabled)
									BoxList.GetChild(j).GetComponent<Button>().onClick.Invoke();
							}
						});
					});
			}

			// The first tag is current when the panel opens.
			mCurTag = tags[0];
		}

		/// <summary>
		/// Blanks every detail widget first, so an empty or unknown ID leaves the area empty rather
		/// than still showing the previous pet.
		/// </summary>
		public void UpdatePetInfo(string petID)
		{
			text_PetName.text = "";
			img_Element_1.enabled = false;
			img_Element_2.enabled = false;
			img_Gender.enabled = false;
			text_Level.text = "";
			text_Exp.text = "";
			ExpBar.Hide();
			ManageSkill.Hide();
			text_Hp.text = "";
			HPBar.Hide();
			text_Stamina.text = "";
			StaminaBar.Hide();
			text_ATK.text = "";
			text_DEF.text = "";
			text_SATK.text = "";
			text_SDEF.text = "";
			text_SPE.text = "";
			BattleSkill.Hide();
			Attr.Hide();
			SpineContent.Hide();
			text_San.Hide();
			Buffs.Hide();

			Game.Interface.GetSystem<PetSystem>().GetPetData(petID, out var petData);
			
			if (petData == null) return;

			var petInfo = petData.GetInfoData();
			// An empty nickname falls back to the localized species name.
			text_PetName.text = petData.NickName == "" ? petInfo.Name.Localized() : petData.NickName;
			petData.GetElement(out var elements);
			img_Element_1.enabled = true;
			img_Element_1.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
				.GetSprite("UI_ChongWu_ShuXing_" + elements[0]);
			// The second element icon appears only for pets with more than one element.
			if (elements.Count > 1)
			{
				img_Element_2.enabled = true;
				img_Element_2.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
					.GetSprite("UI_ChongWu_ShuXing_" + elements[1]);
			}
			else
			{
				img_Element_2.enabled = false;
			}

			img_Gender.enabled = true;
			img_Gender.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu)
				.GetSprite($"UI_ChongWu_Gender_{(petData.Gender == 0 ? 1 : 2)}");

			SpineContent.Show();
			// Removes the previous pet's model before creating the new one.
			SpineContent.DestroyChildren();
			mResLoader.LoadSync<GameObject>(petInfo.UiSpine).InstantiateWithParent(SpineContent);

			text_Level.text = $"<Size=14>Lv.</Size>{petData.Level}";
			// Experience is shown relative to the current level. With Exp 150, a threshold of 100
			// and a next-level value of 200, the label reads EXP 50/100 and the bar sits at 0.5.
			text_Exp.text =
				$"<Color=#98D4FD>EXP {petData.Exp - petData.GetCurLevelThresholdExp()}</Color><Color=#6992E5>/{petData.GetNextLevelExp() - petData.GetCurLevelThresholdExp()}</Color>";
			ExpBar.Show();
			slider_ExpBar.value = (float)(petData.Exp - petData.GetCurLevelThresholdExp()) /
			                      (petData.GetNextLevelExp() - petData.GetCurLevelThresholdExp());

			ManageSkill.Show();
			ManageSkill.DestroyChildren();
			foreach (var skill in petData.ManageSkills)
			{
				mManageSkillIconPrefab.InstantiateWithParent(ManageSkill)
					.Self(s => { s.GetComponent<img_ManageSkillIcon>().Init(skill.Item1, skill.Item2); });
			}

			Buffs.Show();
			Buffs.DestroyChildren();
			// Only buffs whose pet ID equals petID get an icon.
			foreach (var buff in Game.Interface.GetSystem<BuffSystem>().Buffs)
			{
				if (buff.GetPetID() == petID)
				{
					mBuffIconPrefab.InstantiateWithParent(Buffs).Self(s =>
					{
						s.GetComponent<BuffIcon>().Init(buff.GetBuffIconName(), true);
					});
				}
			}

			// The label uses rounded values, but the bar uses the unrounded ratio. For example,
			// CurrentHP 45.6 of 120 reads 46/120 with the bar at 0.38.
			text_Hp.text =
				$"<size=15><b>{Mathf.RoundToInt((float)petData.CurrentHP)}</b></size>/{Mathf.RoundToInt((float)petData.GetAttr_HP())}";
			HPBar.Show();
			slider_HPBar.value = (float)petData.CurrentHP / (float)petData.GetAttr_HP();
			text_Stamina.text =
				$"<size=15><b>{Mathf.RoundToInt((float)petData.CurrentSTM)}</b></size>/{Mathf.RoundToInt((float)petData.GetAttr_STM())}";
			StaminaBar.Show();
			slider_StaminaBar.value = (float)petData.CurrentSTM / (float)petData.GetAttr_STM();

			Attr.Show();
			text_ATK.text = petData.GetAttr_ATK().ToString("n0");
			text_DEF.text = petData.GetAttr_DEF().ToString("n0");
			text_SATK.text = petData.GetAttr_SATK().ToString("n0");
			text_SDEF.text = petData.GetAttr_SDEF().ToString("n0");
			text_SPE.text = petData.GetAttr_SPE().ToString("n0");

			BattleSkill.Show();
			BattleSkill.DestroyChildren();
			// At most four battle skills are shown; any further entries are ignored.
			for (var index = 0; index < petData.BattleSkills.Count && index < 4; index++)
			{
				var battleSkillID = petData.BattleSkills[index];
				mBattleSkillIPrefab.InstantiateWithParent(BattleSkill)
					.Self(s =>
					{
						var i = s.GetComponent<img_BattleSkill>();
						i.BattleSkillID = battleSkillID;
						i.Refresh();
					});
			}

			text_San.Show();
			text_San.text =
				$"{Mathf.RoundToInt(petData.CurrentMood)}/{Mathf.RoundToInt(petData.GetMoodMax())}";
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribes first so repeated presses before the panel closes don't run the exit
			// twice. It then restores player control and game time, releases any pet held by the
			// pointer, and hands over to the escape menu.
			mControls.UI.Exit.performed -= OnExitPerformed;
			Player.Instance.LockPlayer(false);
			Game.Interface.SendCommand<Command_SetTimeSwitch>(new Command_SetTimeSwitch { On = true });
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();

			Pointer.Instance.HideAllPop();
			Pointer.Instance.ReleasePet();
			UIKit.OpenPanel<UIEscMenuPanel>();
		
			CloseSelf();
		}
		
		/// <summary>
		/// Drops the references to the bound widgets and the panel data.
		/// </summary>
		protected override void ClearUIComponents()
		{
			img_Coin = null;
			TeamList = null;
			BoxList = null;
			Tag = null;
			sv_WorkList = null;
			text_PetName = null;
			img_Element_1 = null;
			img_Element_2 = null;
			img_Gender = null;
			SpineContent = null;
			text_Level = null;
			text_Exp = null;
			ExpBar = null;
			slider_ExpBar = null;
			ManageSkill = null;
			Buffs = null;
			HPBar = null;
			slider_HPBar = null;
			text_Hp = null;
			StaminaBar = null;
			slider_StaminaBar = null;
			text_Stamina = null;
			Attr = null;
			text_ATK = null;
			text_DEF = null;
			text_SATK = null;
			text_SDEF = null;
			text_SPE = null;
			BattleSkill = null;
			text_San = null;
			mData = null;
		}
		
		public UIPetManagerPanelData Data => mData;
		
		private UIPetManagerPanelData mPrivateData = null;
		
		private MainControls mControls;
		public const string Name = "UIPetManagerPanel";
		[SerializeField] public Image img_Coin;
		[SerializeField] public RectTransform TeamList;
		[SerializeField] public RectTransform BoxList;
		[SerializeField] public RectTransform Tag;
		[SerializeField] public ScrollRect sv_WorkList;
		[SerializeField] public Text text_PetName;
		[SerializeField] public Image img_Element_1;
		[SerializeField] public Image img_Element_2;
		[SerializeField] public Image img_Gender;
		[SerializeField] public RectTransform SpineContent;
		[SerializeField] public Text text_Level;
		[SerializeField] public Text text_Exp;
		[SerializeField] public RectTransform ExpBar;
		[SerializeField] public Slider slider_ExpBar;
		[SerializeField] public RectTransform ManageSkill;
		[SerializeField] public RectTransform Buffs;
		[SerializeField] public RectTransform HPBar;
		[SerializeField] public Slider slider_HPBar;
		[SerializeField] public Text text_Hp;
		[SerializeField] public RectTransform StaminaBar;
		[SerializeField] public Slider slider_StaminaBar;
		[SerializeField] public Text text_Stamina;
		[SerializeField] public RectTransform Attr;
		[SerializeField] public Text text_ATK;
		[SerializeField] public Text text_DEF;
		[SerializeField] public Text text_SATK;
		[SerializeField] public Text text_SDEF;
		[SerializeField] public Text text_SPE;
		[SerializeField] public RectTransform BattleSkill;
		[SerializeField] public Text text_San;

		/// <summary>
		/// Lazily creates empty data on first read. Assignment keeps the base mUIData and this
		/// field in step.
		/// </summary>
		private UIPetManagerPanelData mData
		{
			get => mPrivateData ?? (mPrivateData = new UIPetManagerPanelData());
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
