/*
 * Shows a list of items, each with the count it needs next to how many the player holds. OnInit
 * reads the pairs from the passed data and loads the row prefab through its own ResLoader. It then
 * fills the list and enables a MainControls instance whose exit action closes the panel. OnClose
 * releases the loader and disposes the controls.
 */
using QFramework;
using Steamworks;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace Torvibex
{
	public class UIExpendItemTipsPanel : UIPanel
	{
        private ResLoader mResLoader;
        private UnityEngine.GameObject mExpendItemPrefab;
        private MainControls mControls;

        public const string Name = "UIExpendItemTipsPanel";


		[UnityEngine.SerializeField]
		public UnityEngine.RectTransform ExpendItemList;

		private UIExpendItemTipsPanelData mPrivateData = null;
		protected override void OnInit(IUIData uiData = null)
		{
			// A missing or differently typed argument becomes an empty data object whose
			// ItemExchanges is unset, so the caller must supply the list. The mData setter also
			// stores the object as the base panel's mUIData.
			mData = uiData as UIExpendItemTipsPanelData ?? new UIExpendItemTipsPanelData();

            mResLoader = ResLoader.Allocate();
            mExpendItemPrefab = mResLoader.LoadSync<UnityEngine.GameObject>("ExpendItem");

            // Runs after the prefab load above, since every row is instantiated from that prefab.
            UpdateTipsInfo(mData.ItemExchanges);

            mControls = new MainControls();
            mControls.Enable();
            mControls.GamePlay.Exit.performed += OnExitPerformed;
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
            mExpendItemPrefab = null;

            mControls.Disable();
            mControls.Dispose();
        }

        /// <summary>
        /// Destroys the existing rows first, so repeated calls replace the list instead of adding
        /// to it. Each row gets the item ID, the needed count and the inventory count read at the
        /// time of the call.
        /// </summary>
        public void UpdateTipsInfo(List<(int itemID, int needCount)> infos)
        {
            ExpendItemList.DestroyChildren();
            foreach (var expendItem in infos)
            {
                mExpendItemPrefab.InstantiateWithParent(ExpendItemList.transform)
                    .Self((s) =>
                    {
                        s.GetComponent<ExpendItem>().Init(
                            expendItem.itemID,
                            expendItem.needCount,
                            Game.Interface.GetSystem<InventorySystem>().GetInventoryCount(expendItem.itemID)
                        );
                    });
            }
        }


        private void OnExitPerformed(InputAction.CallbackContext context)
        {
            mControls.UI.Exit.performed -= OnExitPerformed;
            CloseSelf();
        }

        protected override void ClearUIComponents()
		{
			ExpendItemList = null;
			
			mData = null;
		}
		
		public UIExpendItemTipsPanelData Data
		{
			get
			{
				return mData;
			}
		}

		UIExpendItemTipsPanelData mData
		{
			get
			{
				// Lazily creates an empty data object, so Data is never null, even after
				// ClearUIComponents.
				return mPrivateData ?? (mPrivateData = new UIExpendItemTipsPanelData());
			}
			set
			{
				mUIData = value;
				mPrivateData = value;
			}
		}
	}
}
