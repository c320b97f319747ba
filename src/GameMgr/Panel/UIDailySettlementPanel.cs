/*
 * Runs the end-of-day sleep transition. It pauses game time, fades in a mask showing the sleep
 * hours and advances the date by SleepDuration seconds. If the date advance returns true and a
 * construction with config ID 10016 exists, it lists the sell crate with totals and waits for the
 * Enter action before selling and fading out. Otherwise it sells the crate and fades out on its
 * own. On both paths AfterDailySettlement runs once, right after the crate is sold, and then the
 * panel closes. OnClose restores time and player control.
 */
namespace Torvibex
{
	using cfg.construction;
	using DG.Tweening;
	using QFramework;
	using UnityEngine;
	using UnityEngine.InputSystem;
	using UnityEngine.U2D;
	using UnityEngine.UI;

	public class UIDailySettlementPanelData : UIPanelData
	{
		public System.Action AfterDailySettlement;
		/// <summary>
		/// SleepDuration is in seconds. MaskText is a format string whose {0} receives the duration
		/// in hours, so 28800 gives 8.
		/// </summary>
		public float SleepDuration;
		public string MaskText;
	}

	public class UIDailySettlementPanel : UIPanel
	{
		MainControls mControls;

		public const string Name = "UIDailySettlementPanel";

		[SerializeField]
		public Image Mask;
		[SerializeField]
		public RectTransform bg;
		[SerializeField]
		public Image img_Coin;
		[SerializeField]
		public Text text_Date;
		[SerializeField]
		public Text text;
		[SerializeField]
		public Text text_Total;
		[SerializeField]
		public RectTransform SellInfoSlots;

		protected override void OnInit(IUIData uiData = null)
		{
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(true);
			}
			Pointer.Instance.HideAllPop();
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			// Game time stays stopped while this panel is open, and OnClose switches it back on.
			Game.Interface.SendCommand(new Command_SetTimeSwitch() { On = false });

			mData = uiData as UIDailySettlementPanelData ?? new UIDailySettlementPanelData();

			// The card and the mask start invisible, with the card at 90% scale, so the tweens
			// below animate them in from hidden.
			bg.GetComponent<CanvasGroup>().alpha = 0;
			bg.localScale = Vector3.one * 0.9f;
			Mask.GetComponent<CanvasGroup>().alpha = 0;
			Mask.GetComponentInChildren<Text>().text = string.Format(mData.MaskText, (float)mData.SleepDuration / 60 / 60);

			// The controls are enabled only at the end of the Enter-path show sequence. On the
			// other path they are never enabled, yet OnClose still disables and disposes them.
			mControls = new MainControls();

			bool enter = Game.Interface.GetSystem<DateSystem>().NextSecond(mData.SleepDuration);

			Game.Interface.GetSystem<ConstructionSystem>().GetAllConstructionData(out var constructionDatas);
			// The Enter path is skipped when there are no constructions or none has config ID
			// 10016.
			if (constructionDatas == null || constructionDatas.Count == 0 || constructionDatas.FindAll(d => d.ConfigID == 10016).Count <= 0)
			{
				enter = false;
			}

			if (enter)
			{
				mControls.UI.Enter.performed += OnEnterPerformed;
				UpdateSellTotal();
				// The timeline is a 0.25 s mask fade, a 1 s wait, then a 0.25 s card fade and
				// scale together, and only then are the controls enabled. Enter cannot act
				// mid-animation.
				var seq = DOTween.Sequence();
				seq.Append(Mask.GetComponent<CanvasGroup>().DOFade(1, 0.25f));
				seq.AppendInterval(1);
				seq.Append(bg.GetComponent<CanvasGroup>().DOFade(1, 0.25f));
				seq.Join(bg.DOScale(1, 0.25f));
				seq.AppendCallback(() =>
				{
					mControls.Enable();
				});
			}
			else
			{
				// The timeline is a 0.25 s fade in, 1 s, sell plus callback, 1 s, a 0.25 s fade
				// out, then close.
				var seq = DOTween.Sequence();
				seq.Append(Mask.GetComponent<CanvasGroup>().DOFade(1, 0.25f));
				seq.AppendInterval(1);
				seq.AppendCallback(() =>
				{
					Game.Interface.GetSystem<InventorySystem>().SellAllItemsInSellBox();
					mData.AfterDailySettlement?.Invoke();
				});
				seq.AppendInterval(1);
				seq.Append(Mask.GetComponent<CanvasGroup>().DOFade(0, 0.25f));
				seq.AppendCallback(() =>
				{
					CloseSelf();
				});
			}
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
			if (Player.Instance != null)
			{
				Player.Instance.LockPlayer(false);
			}
			Pointer.Instance.HideAllPop();
			UIKit.GetPanel<UITipsPop>()?.ClearAllInteractTips();
			Game.Interface.SendCommand(new Command_SetTimeSwitch() { On = true });
			mControls.Disable();
			mControls.Dispose();
		}

		/// <summary>
		/// Each sell-crate item adds Price times Count to the total and gets a slot row. If the
		/// container lookup returns null, the method returns early and the total and date texts
		/// keep their previous values.
		/// </summary>
		private void UpdateSellTotal()
		{
			int total = 0;
			Game.Interface.GetSystem<InventorySystem>().GetContainerByTypeInventory(ContainerType.SellCrate, out var itemDatas);
			if (itemDatas == null)
			{
				return;
			}

			var res = ResLoader.Allocate();
			var Prefab = res.LoadSync<GameObject>("SellInfoSlot");
			foreach (var item in itemDatas)
			{
				var info = item.GetInfoData();
				total += info.Price * item.Count;

				Prefab.InstantiateWithParent(SellInfoSlots).Self(s =>
				{
					var slot = s.GetComponent<SellInfoSlot>();
					slot.img_Icon.sprite = res.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(info.Icon);
					slot.text_Name.text = info.Name.Localized();
					slot.text_Count.text = "x" + item.Count.ToString();
					slot.text_Total.text = (info.Price * item.Count).ToString();
				});
			}
			text_Total.text = total.ToString();
			var TimeSpan = System.TimeSpan.FromSeconds(Game.Interface.GetSystem<DateSystem>().GameTime);
			// GameTime is in seconds, and Days counts whole days only, so 129600 seconds shows Day
			// 1.
			int days = TimeSpan.Days;
			text_Date.text = string.Format("Day {0}", days);
		}

		private void OnEnterPerformed(InputAction.CallbackContext context)
		{
			// Unsubscribing first means a second Enter press does nothing.
			mControls.UI.Enter.performed -= OnEnterPerformed;

			Game.Interface.GetSystem<InventorySystem>().SellAllItemsInSellBox();
			Mask.GetComponentInChildren<Text>().text = "";
			var seq = DOTween.Sequence();
			seq.Append(bg.GetComponent<CanvasGroup>().DOFade(0, 0.25f));
			seq.Join(bg.DOScale(0.9f, 0.25f));
			seq.AppendInterval(1);
			seq.AppendCallback(() =>
			{
				mData.AfterDailySettlement?.Invoke();
			});
			// The mask fades out over 3 s after the callback, then the panel closes.
			seq.Append(Mask.GetComponent<CanvasGroup>().DOFade(0, 3));
			seq.AppendCallback(() =>
			{
				CloseSelf();
			});
		}

		public UIDailySettlementPanelData Data => mData;

		protected override void ClearUIComponents()
		{
			this.Mask = null;
			this.bg = null;
			this.img_Coin = null;
			this.text_Date = null;
			this.text = null;
			this.text_Total = null;
			this.SellInfoSlots = null;
			mData = null;
		}

		private UIDailySettlementPanelData mPrivateData = null;

		private UIDailySettlementPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIDailySettlementPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
