/*
 * Pet farm screen that locks the player while open and lists pet slots in three groups: the team,
 * one tagged storage box, and the farm's working slots. All slots come from one prefab and are
 * collected in mPetSlots in that order. Clicking a slot highlights it, records its index and fills
 * the detail pane through UpdatePetInfo. The ICanFarm in the panel data decides which team and box
 * slots are interactable and how many working slots exist. Tag buttons either drop a pet held by
 * the Pointer into that tag's first free slot, or switch the box to that tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.U2D;
using UnityEngine.UI;
using QFramework;
using cfg.pet;

namespace Torvibex
{
	public class UIPetFarmPanelData : UIPanelData
	{
		/// <summary>
		/// OnInit reaches this through UpdateWorkingInfo without a null check, so the opener has to
		/// set it.
		/// </summary>
		public ICanFarm canFarm = null;
	}

	public class UIPetFarmPanel : UIPanel
	{
		/// <summary>
		/// Allocated in OnInit and recycled in OnClose. Every prefab, spine and sprite atlas this
		/// panel loads comes through it.
		/// </summary>
		private ResLoader mResLoader = null;

		private GameObject mPetSlotPrefab = null;
		private GameObject mBoxTagPrefab = null;
		private GameObject mManageSkillIconPrefab = null;

		/// <summary>
		/// Tag whose storage box the BoxList slots show. UpdateTagList sets it to the first tag,
		/// and tag buttons change it. Box slot clicks read it at click time.
		/// </summary>
		private string mCurTag;
		
		/// <summary>
		/// Build order is team slots, then box slots, then working slots, following the calls in
		/// OnInit.
		/// </summary>
		private List<btn_PetSlot> mPetSlots;

		/// <summary>
		/// Starts at 0, which is the first team slot, until ResetSelect records a click. The
		/// manage-skill sort handler uses it to pick the pet.
		/// </summary>
		private int mCurIndex;

		/// <summary>
		/// A panel-owned input instance: enabled in OnInit, then disabled and disposed in OnClose.
		/// </summary>
		private MainControls mControls;

		public const string Name = "UIPetFarmPanel";

		[field: SerializeField]
		public Image img_Coin;

		[field: SerializeField]
		public RectTransform TeamList;

		[field: SerializeField]
		public RectTransform BoxList;

		[field: SerializeField]
		public RectTransform Tag;

		[field: SerializeField]
		public RectTransform WorkList;

		[field: SerializeField]
		public Button btn_StartFarm;

		[field: SerializeField]
		public Text text_PetName;

		[field: SerializeField]
		public Image img_Element_1;

		[field: SerializeField]
		public Image img_Element_2;

		[field: SerializeField]
		public Image img_Gender;

		[field: SerializeField]
		public RectTransform SpineContent;

		[field: SerializeField]
		public Text text_Level;

		[field: SerializeField]
		public Text text_Exp;

		[field: SerializeField]
		public RectTransform ExpBar;

		[field: SerializeField]
		public Slider slider_ExpBar;

		[field: SerializeField]
		public RectTransform ManageSkill;

		[field: SerializeField]
		public RectTransform HPBar;

		[field: SerializeField]
		public Slider slider_HPBar;

		[field: SerializeField]
		public Text text_Hp;

		[field: SerializeField]
		public RectTransform StaminaBar;

		[field: SerializeField]
		public Slider slider_StaminaBar;

		[field: SerializeField]
		public Text text_Stamina;

		[field: SerializeField]
		public RectTransform Attr;

		[field: SerializeField]
		public Text text_ATK;

		[field: SerializeField]
		public Text text_DEF;

		[field: SerializeField]
		public Text text_SATK;

		[field: SerializeField]
		public Text text_SDEF;

		[field: SerializeField]
		public Text text_SPE;

		[field: SerializeField]
		public RectTransform BattleSkill;

		[field: SerializeField]
		public Text text_San;

		private UIPetFarmPanelData mPrivateData = null;

		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIPetFarmPanelData ?? new UIPetFarmPanelData();
			
			// These locks and clears are undone or repeated in OnClose, so the player stays frozen
			// only while the panel is open.
			Player.Instance.LockPlayer(true);
			
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			
			mControls = new MainControls();
			mControls.Enable();
			// OnExitPerformed removes this handler itself before closing the panel.
			mControls.UI.Exit.performed += OnExitPerformed;


			mResLoader = ResLoader.Allocate();

			mPetSlotPrefab = mResLoader.LoadSync<GameObject>("btn_PetSlot");
			mBoxTagPrefab = mResLoader.LoadSync<GameObject>("btn_BoxTag");
			mManageSkillIconPrefab = mResLoader.LoadSync<GameObject>("img_ManageSkillIcon");

			// The list must exist before the Update methods append to it.
			mPetSlots = new List<btn_PetSlot>();

			// UpdateTagList must run before UpdateBoxInfo, so that mCurTag already holds the first
			// tag when the box slots look up their pets.
			UpdateTeamInfo();
			UpdateTagList();
			UpdateBoxInfo();
			UpdateWorkingInfo();
			// An empty ID finds no pet, so the detail pane starts blank.
			UpdatePetInfo("");

			img_Coin.GetComponentInChildren<Text>().text = Game.Interface.GetModel<PlayerModel>().Coin.ToString();

			// Keeps the coin label in step with the model. The handler is unregistered when this
			// GameObject is destroyed.
			TypeEventSystem.Global.Register<GameStateChangedEvent>((e) =>
			{
				if (e.Flag == ConfigModel.Flag_PlayerModel_Coin)
				{
					img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
				}
			}).UnRegisterWhenGameObjectDestroyed(gameObject);
			
			// The reorder applies to the pet in the currently selected slot, taken from mPetSlots
			// at mCurIndex.
			TypeEventSystem.Global.Register<PetManageSkillSortChangeEvent>((eventData) =>
			{
				Game.Interface.SendCommand(new Command_ChangePetManageSkillSort()
				{
					PetData = mPetSlots[mCurIndex].mData,
					PrevIndex = eventData.PrevIndex,
					NextIndex = eventData.NextIndex
				});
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
			// Returns the loaded assets to the cache; after this the prefab fields are cleared
			// too.
			mResLoader.Recycle2Cache();
			mResLoader = null;

			mPetSlots = null;
			mPetSlotPrefab = null;
			mBoxTagPrefab = null;
			mManageSkillIconPrefab = null;

			Player.Instance.LockPlayer(false);
			
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			// Any pet still held by the Pointer is released when the panel closes.
			Pointer.Instance.ReleasePet();

			mControls.Disable();
			mControls.Dispose();
		}

		/// <summary>
		/// Clears the highlight on every slot and highlights the given one. If the slot is not in
		/// mPetSlots, it is still highlighted but mCurIndex keeps its old value.
		/// </summary>
		public void ResetSelect(btn_PetSlot btn_PetSlot)
		{
			foreach (var slot in mPetSlots)
			{
				slot.SwitchSelect(false);
			}

			btn_PetSlot.SwitchSelect(true);

			var index = mPetSlots.IndexOf(btn_PetSlot);
			if (index >= 0)
			{
				mCurIndex = index;
			}
		}

		/// <summary>
		/// Builds Pet_MaxTeamCount team slots under TeamList and appends them to mPetSlots.
		/// </summary>
		public void UpdateTeamInfo()
		{
			for (var i = 0; i < ConfigModel.Pet_MaxTeamCount; i++)
			{
				var _i = i;

				mPetSlotPrefab.InstantiateWithParent(TeamList).Self((s) =>
				{
					var petSlot = s.GetComponent<btn_PetSlot>();
					petSlot.LocationStatus = LocationStatus.WithPlayer;
					petSlot.Tag = "";
					petSlot.SlotIndex = _i;
					petSlot.Refresh();

					mPetSlots.Add(petSlot);

					// Self runs its callback at once, so i still holds this iteration's value
					// here. slotI keeps that value for the later click.
					var slotI = i;

					petSlot.OnClick = () =>
					{
						// The pet is looked up at click time, so the click shows whatever pet
						// occupies the slot then.
						Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", slotI, out var data);

						ResetSelect(petSlot);

						UpdatePetInfo(data == null ? "" : data.ID);
					};

					Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.WithPlayer, "", "", _i, out var data2);

					// A slot is interactable when it is empty or when CheckFarm accepts its pet's
					// ConfigID. A pet that fails the check gets a non-interactable slot.
					petSlot.Interactable(data2 == null || mData.canFarm.CheckFarm(data2.ConfigID));
				});
			}
		}

		/// <summary>
		/// Same as UpdateTeamInfo, but for the Pet_MaxBoxCount storage slots of mCurTag.
		/// </summary>
		public void UpdateBoxInfo()
		{
			for (var i = 0; i < ConfigModel.Pet_MaxBoxCount; i++)
			{
				var _i = i;

				mPetSlotPrefab.InstantiateWithParent(BoxList).Self((s) =>
				{
					var petSlot = s.GetComponent<btn_PetSlot>();
					petSlot.LocationStatus = LocationStatus.Stored;
					petSlot.Tag = mCurTag;
					petSlot.SlotIndex = _i;
					petSlot.Refresh();

					mPetSlots.Add(petSlot);

					var slotI = i;

					petSlot.OnClick = () =>
					{
						// mCurTag is read when clicked, not when built, so after a tag switch the
						// same slot reads the new box.
						Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, mCurTag, "", slotI, out var data);

						ResetSelect(petSlot);

						UpdatePetInfo(data == null ? "" : data.ID);
					};

					Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, mCurTag, "", _i, out var data2);

					petSlot.Interactable(data2 == null || mData.canFarm.CheckFarm(data2.ConfigID));
				});
			}
		}

		/// <summary>
		/// The slot count and the farm key come from the ICanFarm. No Interactable call is made, so
		/// working slots keep the prefab's default state.
		/// </summary>
		public void UpdateWorkingInfo()
		{
			var count = mData.canFarm.GetFarmLimitCount();

			for (var i = 0; i < count; i++)
			{
				var _i = i;

				mPetSlotPrefab.InstantiateWithParent(WorkList).Self((s) =>
				{
					var petSlot = s.GetComponent<btn_PetSlot>();
					petSlot.LocationStatus = LocationStatus.InBreed;
					petSlot.Tag = "";
					petSlot.SlotIndex = _i;
					petSlot.FarmConstructionID = mData.canFarm.GetFarmKeyID();

					petSlot.Refresh();

					mPetSlots.Add(petSlot);

					var slotI = i;

					petSlot.OnClick = () =>
					{
						Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.InBreed, "", mData.canFarm.GetFarmKeyID(), slotI, out var data);

						ResetSelect(petSlot);

						UpdatePetInfo(data == null ? "" : data.ID);
					};
				});
			}
		}

		public void UpdateTagList()
		{
			// Each tag gets one button under Tag.
			Game.Interface.GetSystem<PetSystem>().GetAllTag(out var tags);

			for (var i = 0; i < tags.Count; i++)
			{
				mBoxTagPrefab.InstantiateWithParent(Tag).Self((s) =>
				{
					// Safe to index with i here because Self runs immediately, before the loop
					// advances.
					s.GetComponentInChildren<Text>().text = tags[i];

					var _i = i;

					s.GetComponent<Button>().onClick.AddListener(() =>
					{
						// Branch for when the Pointer is carrying a pet: the pet goes into this
						// tag's box instead of switching the view.
						Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Pointer, "", "", 0, out var data);
						
						if (data != null)
						{
							// Takes the first empty slot under the clicked tag. If every slot is
							// full, the pet stays on the Pointer.
							for (var i = 0; i < ConfigModel.Pet_MaxBoxCount; i++)
							{
								Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, tags[_i], "", i, out var data2);
								
								if (data2 == null)
								{
									data.Status = 0;
									data.Tag = tags[_i];
									data.SlotIndex = i;
									
									Pointer.Instance.ReleasePet();
									
									break;
								}
							}
							
							for (var i = 0; i < BoxList.childCount; i++)
							{
								// Re-clicks the highlighted box slot so the detail pane reflects
								// the move, or blanks the pane if that pet fails CheckFarm.
								if (BoxList.GetChild(i).GetComponent<btn_PetSlot>().img_Selected.enabled)
								{
									Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, tags[_i], "", i, out var data2);

									if (data2 == null || mData.canFarm.CheckFarm(data2.ConfigID))
									{
										BoxList.GetChild(i).GetComponent<Button>().onClick.Invoke();
									}
									else
									{
										UpdatePetInfo("");
									}
								}
							}
							
							// Returning here leaves mCurTag and the shown box unchanged.
							return;
						}

						mCurTag = tags[_i];

						// The existing box slots are reused and refreshed in place for the new tag
						// rather than rebuilt.
						for (var i = 0; i < BoxList.childCount; i++)
						{
							var btn_PetSlot = BoxList.GetChild(i).GetComponent<btn_PetSlot>();
							btn_PetSlot.LocationStatus = LocationStatus.Stored;
							btn_PetSlot.Tag = mCurTag;
							btn_PetSlot.SlotIndex = i;

							btn_PetSlot.Refresh();
							
							Game.Interface.GetSystem<PetSystem>().GetPetData(LocationStatus.Stored, tags[_i], "", i, out var data2);
							btn_PetSlot.Interactable(data2 == null || mData.canFarm.CheckFarm(data2.ConfigID));

							// A highlighted slot is re-clicked to show its new pet. If that pet
							// fails CheckFarm, the slot loses its highlight and the pane is
							// blanked.
							if (btn_PetSlot.img_Selected.enabled)
							{
								if (data2 == null || mData.canFarm.CheckFarm(data2.ConfigID))
								{
									BoxList.GetChild(i).GetComponent<Button>().onClick.Invoke();
								}
								else
								{
									btn_PetSlot.img_Selected.enabled = false;
									
									UpdatePetInfo("");
								}
							}
						}
					});
				});
			}

			// The first tag becomes the default box shown by UpdateBoxInfo.
			mCurTag = tags[0];
		}

		/// <summary>
		/// Clears every field and hides every section first, so a missing pet leaves a blank pane.
		/// It then fills the pane from the pet found by ID.
		/// </summary>
		public void UpdatePetInfo(string petID)
		{
			//重置信息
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

			// An empty or unknown ID gives null here and leaves the pane blank.
			Game.Interface.GetSystem<PetSystem>().GetPetData(petID, out var data);

			if (data == null)
			{
				return;
			}

			var infoData = data.GetInfoData();

			// An empty nickname falls back to the localized config name.
			text_PetName.text = data.NickName == "" ? infoData.Name.Localized() : data.NickName;


			data.GetElement(out var element);

			img_Element_1.enabled = true;
			// The sprite is named by the element value. The second icon is shown only when the pet
			// has two elements.
			img_Element_1.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + element[0]);

			if (element.Count > 1)
			{
				img_Element_2.enabled = true;
				img_Element_2.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + element[1]);
			}
			else
			{
				img_Element_2.enabled = false;
			}

			img_Gender.enabled = true;
			// Gender 0 picks sprite suffix 1, and any other value picks 2.
			img_Gender.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite($"UI_ChongWu_Gender_{(data.Gender == 0 ? 1 : 2)}");

			SpineContent.Show();
			// The previous pet's spine is destroyed before the new one is instantiated, so only
			// one is shown.
			SpineContent.DestroyChildren();
			mResLoader.LoadSync<GameObject>(infoData.UiSpine).InstantiateWithParent(SpineContent);

			text_Level.text = $"<Size=14>Lv.</Size>{data.Level}";
			// Shows progress within the current level. For example, with threshold 100, next 250
			// and Exp 160, the text reads EXP 60/150 and the slider gets 0.4.
			text_Exp.text = $"<Color=#98D4FD>EXP {data.Exp - data.GetCurLevelThresholdExp()}</Color><Color=#6992E5>/{data.GetNextLevelExp() - data.GetCurLevelThresholdExp()}</Color>";
			ExpBar.Show();
			slider_ExpBar.value = (float) (data.Exp - data.GetCurLevelThresholdExp()) / (float) (data.GetNextLevelExp() - data.GetCurLevelThresholdExp());

			ManageSkill.Show();
			ManageSkill.DestroyChildren();

			// Rebuilds one icon per manage skill, each initialised from the tuple's two items.
			foreach (var skill in data.ManageSkills)
			{
				mManageSkillIconPrefab.InstantiateWithParent(ManageSkill).Self((s) =>
				{
					s.GetComponent<img_ManageSkillIcon>().Init(skill.Item1, skill.Item2);
				});
			}

			// Values are rounded for display. The slider takes the unrounded ratio, so 45 of 60
			// gives 0.75.
			text_Hp.text = $"<size=15><b>{Mathf.RoundToInt((float) data.CurrentHP)}</b></size>/{Mathf.RoundToInt((float) data.GetAttr_HP())}";
			HPBar.Show();
			slider_HPBar.value = (float) data.CurrentHP / (float) data.GetAttr_HP();

			text_Stamina.text = $"<size=15><b>{Mathf.RoundToInt((float) data.CurrentSTM)}</b></size>/{Mathf.RoundToInt((float) data.GetAttr_STM())}";
			StaminaBar.Show();
			slider_StaminaBar.value = (float) data.CurrentSTM / (float) data.GetAttr_STM();

			Attr.Show();
			// The n0 format gives no decimals and group separators, so 1234.5 shows as 1,235 in an
			// English culture.
			text_ATK.text = data.GetAttr_ATK().ToString("n0");
			text_DEF.text = data.GetAttr_DEF().ToString("n0");
			text_SATK.text = data.GetAttr_SATK().ToString("n0");
			text_SDEF.text = data.GetAttr_SDEF().ToString("n0");
			text_SPE.text = data.GetAttr_SPE().ToString("n0");

			text_San.Show();
			text_San.text = $"{Mathf.RoundToInt(data.CurrentMood)}/{Mathf.RoundToInt(data.GetMoodMax())}";
		}

		/// <summary>
		/// The handler unsubscribes before doing anything else. It then asks the ICanFarm to update
		/// its pet preview, opens the escape menu and closes this panel.
		/// </summary>
		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			mControls.UI.Exit.performed -= OnExitPerformed;
			mData.canFarm.UpdataPetPreview();
			
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}

		/// <summary>
		/// Drops the serialized references and resets the data. Through the mData setter this also
		/// clears the base mUIData.
		/// </summary>
		protected override void ClearUIComponents()
		{
			img_Coin = null;

			TeamList = null;

			BoxList = null;

			Tag = null;

			WorkList = null;

			btn_StartFarm = null;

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

		public UIPetFarmPanelData Data => mData;

		/// <summary>
		/// The setter writes both the base mUIData and the private field. The getter creates empty
		/// data when none is set.
		/// </summary>
		private UIPetFarmPanelData mData
		{
			get { return mPrivateData ?? (mPrivateData = new UIPetFarmPanelData()); }
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
