/*
 * Shows the crafting menu for one construction. On init it locks the player, builds an option
 * button for each recipe listed on that construction, and selects the first option in the slot
 * container. Selecting an option calls UpdateCraftInfo, which fills in the item, skill and
 * workload details, rebuilds the ingredient rows and narrows the count range to what the inventory
 * allows. The min, max, add and dec buttons only move the slider, and the slider's change handler
 * calls ChangeTargetCount. Production passes the chosen recipe, count and toggle to the craft and
 * switches to the ESC menu, and OnClose releases the loader, the controls and the player lock.
 */
namespace Torvibex
{
	using QFramework;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.U2D;
	using System.Collections.Generic;
	using  cfg.craft;
	using UnityEngine.InputSystem;
	using UnityEngine.EventSystems;

	public class UICraftPanel : UIPanel
	{
		public const string Name = "UICraftPanel";

		[SerializeField]
		public Image img_Coin;
		[SerializeField]
		public Text text_Tile;
		[SerializeField]
		public Image img_ManageSkillIcon;
		[SerializeField]
		public Text text_ItemName;
		[SerializeField]
		public Text text_InventoryCount;
		[SerializeField]
		public Image img_ItemIcon;
		[SerializeField]
		public Text text_ItemCount;
		[SerializeField]
		public Text text_Workload;
		[SerializeField]
		public Text text_MinCount;
		[SerializeField]
		public Text text_MaxCount;
		[SerializeField]
		public Text text_TargetCount;
		[SerializeField]
		public RectTransform ExpendItemList;
		[SerializeField]
		public Button btn_Min;
		[SerializeField]
		public Button btn_Dec;
		[SerializeField]
		public Button btn_Add;
		[SerializeField]
		public Button btn_Max;
		[SerializeField]
		public Button btn_Production;
		[SerializeField]
		public Toggle Toggle_MovingAllowed;
		[SerializeField]
		public Slider slider_Count;
		[SerializeField]
		public Text text;
		[SerializeField]
		public RectTransform CraftSlot;

		protected override void OnInit(IUIData uiData = null)
		{
			Player.Instance.LockPlayer(true);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			// A missing or wrongly typed uiData falls back to an empty data object, and the setter
			// also stores it as the base mUIData.
			mData = uiData as UICraftPanelData ?? new UICraftPanelData();
			mResLoader = ResLoader.Allocate();
			mMenuOptionPrefab = mResLoader.LoadSync<GameObject>("btn_MenuOption");
			mExpendItemPrefab = mResLoader.LoadSync<GameObject>("ExpendItem");
			mMenuOptions = new List<GameObject>();

			cfg.construction.Construction constructionData = Game.Interface.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == mData.Craft.ConfigInfoID);
			foreach (cfg.craft.Craft craft in constructionData.CraftIdList_Ref)
			{
				mMenuOptionPrefab.InstantiateWithParent(CraftSlot.transform).Self(s =>
				{
					var btn = s.GetComponent<Button>();

					// The unlock flag key is the craft-lock prefix, an underscore and the craft
					// id, so craft 5 reads "<prefix>_5". The flag is queried for every recipe,
					// even ones with NeedLock false.
					bool unlocked = Game.Interface.SendQuery(new Query_GetGameStateFlag<bool>() { Key = $"{ConfigModel.Flag_PlayerModel_CraftLock}_{craft.Id}" });
					// A locked recipe gets its Button disabled and its lock image shown, and it
					// never receives hover tips, an icon or a click listener.
					if (craft.NeedLock && !unlocked)
					{
						btn.enabled = false;
						s.transform.Find("img_Lock").Show();
					}
					else
					{
						// These entries are added to the option's existing EventTrigger. Entering
						// shows the floating info for the recipe's target item, and leaving hides
						// every pop.
						EventTrigger.Entry entryPointerEnter = new EventTrigger.Entry();
						entryPointerEnter.eventID = EventTriggerType.PointerEnter;
						entryPointerEnter.callback.AddListener((data) =>
						{
							Pointer.Instance.FloatingPop.UpdateCraftItemInfoUI(craft.CraftTarget.TargetId, s.GetComponent<RectTransform>());
						});
						s.GetComponent<EventTrigger>().triggers.Add(entryPointerEnter);

						EventTrigger.Entry entryPointerExit = new EventTrigger.Entry();
						entryPointerExit.eventID = EventTriggerType.PointerExit;
						entryPointerExit.callback.AddListener((data) =>
						{
							Pointer.Instance.HideAllPop();
						});
						s.GetComponent<EventTrigger>().triggers.Add(entryPointerExit);

						string itemIcon = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == craft.CraftTarget.TargetId).Icon;
						s.transform.Find("img_Icon").GetComponent<Image>().sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemIcon);
						s.transform.Find("img_Lock").Hide();
						// Clearing every highlight before setting this one keeps at most one
						// option marked as selected.
						btn.onClick.AddListener(() =>
						{
							ResetSelect();
							s.transform.Find("img_Selected").GetComponent<Image>().enabled = true;
							UpdateCraftInfo(craft.Id);
						});
					}
					mMenuOptions.Add(s);
					// Each usable option is moved to the front as it is added, so usable options
					// come before locked ones in reverse config order. For recipes A and B
					// unlocked and C locked, the order becomes B, A, C.
					if ((!craft.NeedLock) | unlocked) s.transform.SetAsFirstSibling();
				});
			}

			text_Tile.text = constructionData.Name.Localized();
			// After the reordering, child 0 is the last usable recipe in config order. If all
			// recipes are locked, child 0 has no click listener, so nothing is selected and
			// mCrafInfoID stays 0.
			CraftSlot.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();

			// The slider value is rounded to an int. Setting slider_Count.value in code also
			// raises this event when the value changes, which is how every button reaches
			// ChangeTargetCount.
			slider_Count.onValueChanged.AddListener(v =>
			{
				ChangeTargetCount(Mathf.RoundToInt(v));
			});
			btn_Min.onClick.AddListener(() =>
			{
				slider_Count.value = mMinTargetCount;
			});
			btn_Max.onClick.AddListener(() =>
			{
				slider_Count.value = mMaxTargetCount;
			});
			btn_Add.onClick.AddListener(() =>
			{
				// Add and dec stop at the stored bounds, and the slider itself also clamps to its
				// minValue and maxValue.
				if (slider_Count.value >= mMaxTargetCount)
				{
					return;
				}
				slider_Count.value++;
			});
			btn_Dec.onClick.AddListener(() =>
			{
				if (slider_Count.value <= mMinTargetCount)
				{
					return;
				}
				slider_Count.value--;
			});

			// Production uses the recipe and count last set through UpdateCraftInfo and the
			// slider.
			btn_Production.onClick.AddListener(() =>
			{
				mData.Craft.StartProduction(mCrafInfoID,mTargetCount,Toggle_MovingAllowed.isOn);
				CloseSelf();
				UIKit.OpenPanel<UIEscMenuPanel>();
			});

			mControls = new MainControls();
			mControls.Enable();
			// OnExitPerformed removes this handler itself. OnClose disables and disposes the
			// controls.
			mControls.UI.Exit.performed += OnExitPerformed;

			img_Coin.GetComponentInChildren<Text>().text = Game.Interface.GetModel<PlayerModel>().Coin.ToString();
			// Only coin-flag changes update the coin text, and the registration is dropped when
			// this panel's GameObject is destroyed.
			TypeEventSystem.Global.Register<GameStateChangedEvent>(e =>
			{
				if (e.Flag == ConfigModel.Flag_PlayerModel_Coin)
				{
					img_Coin.GetComponentInChildren<Text>().text = e.IntValue.ToString();
				}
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
			mResLoader.Recycle2Cache();
			mResLoader = null;
			Player.Instance.LockPlayer(false);
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Pointer.Instance.HideAllPop();
			mControls.Disable();
			mControls.Dispose();
		}
		ResLoader mResLoader;
		GameObject mMenuOptionPrefab;
		GameObject mExpendItemPrefab;
		List<GameObject> mMenuOptions;
		MainControls mControls;

		/// <summary>
		/// This is the selected recipe id, which stays 0 until an option is clicked. The three
		/// counts below are the chosen amount and its allowed range.
		/// </summary>
		int mCrafInfoID = 0;
		int mTargetCount = 1;
		int mMinTargetCount = 1;
		int mMaxTargetCount = 999;

		public void ResetSelect()
		{
			foreach (var data in mMenuOptions)
			{
				data.transform.Find("img_Selected").GetComponent<Image>().enabled = false;
			}
		}

		/// <summary>
		/// Reads the recipe and its target item from the config tables. It resets the range to
		/// 1..MaxStackCount, then lets each ingredient row lower the maximum or force the count to
		/// zero.
		/// </summary>
		public void UpdateCraftInfo(int configID)
		{
			mCrafInfoID = configID;
			cfg.craft.Craft crafInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataList.Find(d => d.Id == configID);
			cfg.item.Item itemData = Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataList.Find(d => d.Id == crafInfo.CraftTarget.TargetId);
			text_ItemName.text = itemData.Name.Localized();
			text_InventoryCount.text = $"{"Currently In-stock".Localized()}：{Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(itemData.Id)}";
			img_ItemIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(itemData.Icon);
			text_ItemCount.text = "X" + crafInfo.CraftTarget.Num.ToString();

			img_ManageSkillIcon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite(Game.Interface.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[crafInfo.ManageSkillType].Icon);
			img_ManageSkillIcon.GetComponentInChildren<Text>().text = crafInfo.NeedSkillLevel.ToString();

			text_Workload.text = $"{"Workload".Localized()}：{crafInfo.Workload}";

			mMinTargetCount = 1;
			mMaxTargetCount = itemData.MaxStackCount;
			mTargetCount = 1;

			// The value is set before the new min and max, so the slider clamps it to whatever
			// range was in force before this call.
			slider_Count.value = 1;
			slider_Count.minValue = 1;
			slider_Count.maxValue = itemData.MaxStackCount;

			text_MinCount.text = mMinTargetCount.ToString();
			text_MaxCount.text = mMaxTargetCount.ToString();
			text_TargetCount.text = mTargetCount.ToString();
			btn_Production.interactable = true;

			ExpendItemList.DestroyChildren();
			foreach (var data in crafInfo.ExchangeList)
			{
				mExpendItemPrefab.InstantiateWithParent(ExpendItemList).Self(s =>
				{
					var item = s.GetComponent<ExpendItem>();
					item.Init(data.Id, data.Num, Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(data.Id));

					// text_MaxCount holds the running maximum, and each row lowers it to its own
					// limit. With a stack size of 99, a row allowing 20 and a row allowing 5, the
					// result is 5.
					int targetMax = int.Parse(text_MaxCount.text);
					int expendMax = item.GetMaxTargetCount();

					// One short ingredient drops the minimum and count to 0 and disables
					// production. Later rows in the loop never undo this.
					if (!item.IsEnough())
					{
						mMinTargetCount = 0;
						mTargetCount = 0;

						text_MinCount.text = mMinTargetCount.ToString();
						text_TargetCount.text = mTargetCount.ToString();
						btn_Production.interactable = false;
					}
					mMaxTargetCount = targetMax < expendMax ? targetMax : expendMax;
					text_MaxCount.text = mMaxTargetCount.ToString();
					slider_Count.minValue = mMinTargetCount;
					slider_Count.maxValue = mMaxTargetCount;
				});
			}
		}

		public void ChangeTargetCount(int count)
		{
			mTargetCount = count;
			text_TargetCount.text = count.ToString();

			cfg.craft.Craft crafInfo = Game.Interface.GetModel<ConfigModel>().GetTable().TBCraft.DataList.Find(d => d.Id == mCrafInfoID);
			// The total is Workload times count, and "-" is shown when it is 0. A workload of 30
			// with a count of 4 shows 120, and a count of 0 shows "-". The object cast lets the
			// conditional mix a string and an int.
			text_Workload.text = $"{"Workload".Localized()}：{(crafInfo.Workload * count == 0 ? "-" : (object)(crafInfo.Workload * count))}";

			// Each ingredient row under the list recomputes its shown amount for the new count.
			foreach (var expend in ExpendItemList.GetComponentsInChildren<ExpendItem>())
			{
				expend.UpdateExpendCount(count);
			}
		}

		private void OnExitPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribing first keeps a repeated Exit press from opening the ESC menu again.
			mControls.UI.Exit.performed -= OnExitPerformed;
			UIKit.OpenPanel<UIEscMenuPanel>();
			CloseSelf();
		}

		public UICraftPanelData Data => mData;

		protected override void ClearUIComponents()
		{
			img_Coin = null;
			text_Tile = null;
			img_ManageSkillIcon = null;
			text_ItemName = null;
			text_InventoryCount = null;
			img_ItemIcon = null;
			text_ItemCount = null;
			text_Workload = null;
			text_MinCount = null;
			text_MaxCount = null;
			text_TargetCount = null;
			ExpendItemList = null;
			btn_Min = null;
			btn_Dec = null;
			btn_Add = null;
			btn_Max = null;
			btn_Production = null;
			Toggle_MovingAllowed = null;
			slider_Count = null;
			text = null;
			CraftSlot = null;

			// This goes through the setter, so mUIData is cleared too. A later read of mData
			// creates a fresh empty data object.
			mData = null;
		}

		private UICraftPanelData mPrivateData = null;

		/// <summary>
		/// The getter creates the data lazily, and the setter keeps the base mUIData in step with
		/// it.
		/// </summary>
		private UICraftPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UICraftPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
