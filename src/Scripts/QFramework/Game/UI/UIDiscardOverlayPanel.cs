/*
 * A panel with one discard button that acts on the item in slot 0 of the pointer container and
 * does nothing if that slot is empty. In any scene other than "Zero" it opens a confirm dialog and
 * removes the whole stack only if the answer is true. In "Zero" it sends a command to transfer the
 * item into the scene at the player's position, then sends Command_UnLoadItem.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;

namespace Torvibex
{
	public class UIDiscardOverlayPanelData : UIPanelData
	{
	}
	public class UIDiscardOverlayPanel : UIPanel
	{
		public const string Name = "UIDiscardOverlayPanel";
		[SerializeField] public Button btn_Discard;
		
		private UIDiscardOverlayPanelData mPrivateData = null;
		
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIDiscardOverlayPanelData ?? new UIDiscardOverlayPanelData();
			btn_Discard.onClick.AddListener(() =>
			{
				Game.Interface.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out var item);
				if (item == null)
					return;
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Zero")
				{
					UIKit.OpenPanel<UICommonConfirmPanel>(new UICommonConfirmPanelData()
					{
						TipsText = "Are you sure you want to discard it?".Localized(),
						ConfirmAction = (b) =>
						{
							if(b)
							{ 
								// The slot is read again when the answer arrives instead of
								// reusing item, so the stack removed is the one held at that
								// moment.
								Game.Interface.GetSystem<InventorySystem>().GetInventory(ConfigModel.ContainerDataID_Pointer, 0, out var selected);
								if (selected != null)
									Game.Interface.GetSystem<InventorySystem>().ChangeItemCount(selected, -selected.Count);
							}
						}
					});
					return;
				}
				
				// The flag is set before the transfer command so the item already carries it when
				// it enters the scene.
				item.NotPickUpOnStay = true;
				Game.Interface.SendCommand(new Command_TransferInventoryIntoScene()
				{
					ItemData = item,
					PositionX = Player.Instance.PositionX(),
					PositionY = Player.Instance.PositionY(),
				});
				Game.Interface.SendCommand(new Command_UnLoadItem());
			});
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
		}

		protected override void ClearUIComponents()
		{
			btn_Discard = null;
			mData = null;
		}
		
		public UIDiscardOverlayPanelData Data
		{
			get
			{
				return mData;
			}
		}
		/// <summary>
		/// The getter creates empty data on first use, so Data never returns null, even after
		/// ClearUIComponents. The setter also writes the base mUIData.
		/// </summary>
		private UIDiscardOverlayPanelData mData
		{
			get
			{
				return mPrivateData ?? (mPrivateData = new UIDiscardOverlayPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
