/*
 * Opens a popup beside a target UI element that lets the player choose how many items to take from
 * one stack, identified by ContainerID and Counterfoil. The chosen count stays between 1 and the
 * stack size and can be changed by typing or with the less and more buttons. Confirming puts the
 * whole stack on the pointer when the full count is chosen; otherwise it splits that many items
 * off through InventorySystem and puts the new stack on the pointer. Clicking the mask or pressing
 * Exit closes the popup without taking anything.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using cfg;
using DG.Tweening;
using UnityEngine.U2D;
using cfg.item;


namespace Torvibex
{
    public class UIItemSplitPopData : UIPanelData
    {
        public string ContainerID;
        public string Counterfoil;
        public RectTransform TargetUI;
    }

    public class UIItemSplitPop : UIPanel
    {
        public const string Name = "UIItemSplitPop";

        [SerializeField]
        public Button btn_MaskClose;

        [SerializeField]
        public Button btn_Less;

        [SerializeField]
        public InputField if_Count;

        [SerializeField]
        public Button btn_More;

        [SerializeField]
        public Button btn_OK;

        public UIItemSplitPopData Data => mData;

        UIItemSplitPopData mPrivateData = null;
        /// <summary>
        /// Last accepted count, kept between mMin and mMax by every writer below.
        /// </summary>
        int mCount;
        int mMin;
        int mMax;

        MainControls mControls;

        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UIItemSplitPopData ?? new UIItemSplitPopData();
            // Expects the container and counterfoil to name an existing stack, because data.Count
            // is read straight away.
            this.GetSystem<InventorySystem>().GetInventory(mData.ContainerID, mData.Counterfoil, out var data);


            mCount = 1;
            mMin = 1;
            mMax = data.Count;
            if_Count.text = mCount.ToString();

            if_Count.onValueChanged.AddListener((v) =>
            {
                // Text that does not parse, such as an empty field, counts as 0 and is therefore
                // clamped up to mMin.
                int count = int.TryParse(v, out var parsed) ? parsed : 0;
                if (count >= mMin && count <= mMax)
                {
                    mCount = count;
                    return;
                }
                // Out-of-range input is corrected on the next frame, and the new text re-enters
                // this listener with an in-range value. With a stack of 5, typing 9 becomes "5"
                // and mCount ends at 5.
                ActionKit.DelayFrame(1, () =>
                {
                    if_Count.text = Mathf.Clamp(count, mMin, mMax).ToString();
                }).StartGlobal();
            });

            // Both buttons step by one and stop at the bounds; writing the text also fires the
            // value listener, which accepts the in-range value.
            btn_More.onClick.AddListener(() =>
            {
                if (mCount < mMax)
                {
                    mCount += 1;
                    if_Count.text = mCount.ToString();
                }
            });

            btn_Less.onClick.AddListener(() =>
            {
                if (mCount > mMin)
                {
                    mCount -= 1;
                    if_Count.text = mCount.ToString();
                }
            });

            btn_OK.onClick.AddListener(() =>
            {
                // A full count holds the original stack. Any smaller count splits mCount items off
                // into newData, and the pointer holds that new stack instead.
                if(mCount == data.Count)
                {
                    Pointer.Instance.HoldItem(data);
                }
                else
                {
                    this.GetSystem<InventorySystem>().SplitItemCount(data, mCount, out var newData);
                    Pointer.Instance.HoldItem(newData);
                }
                CloseSelf();
            });

            btn_MaskClose.onClick.AddListener(() =>
            {
                CloseSelf();
            });

            UpdateManageSkillInfoUI(mData.TargetUI);
            mControls = new MainControls();
            mControls.Enable();
            mControls.UI.Exit.performed += OnExitPerformed;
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
            mControls.Disable();
            mControls.Dispose();
            mControls = null;
        }

        /// <summary>
        /// Moves bg onto the target's position, then shifts it right by half of each width. When
        /// both pivots are centered this puts bg's left edge on the target's right edge; for
        /// example, widths of 100 and 300 shift it by 200.
        /// </summary>
        public void UpdateManageSkillInfoUI(RectTransform TargetUI)
        {
            var bg = this.transform.Find("bg").GetComponent<RectTransform>();

            //将 bg 面板放在指定 UI 的右侧
            Vector3 besideTarget = TargetUI.position;
            bg.position = besideTarget;
            float targetWidth = TargetUI.rect.width / 2f;
            float bgWidth = bg.rect.width / 2f;
            bg.anchoredPosition += new Vector2(targetWidth + bgWidth, 0f);

            float targetHeight = TargetUI.rect.height / 2f;
            float bgHeight = bg.rect.height / 2f;
            bg.anchoredPosition += new Vector2(0f, 0);
        }

        private void OnExitPerformed(UnityEngine.InputSystem.InputAction.CallbackContext context)
        {
            mControls.UI.Exit.performed -= OnExitPerformed;
            CloseSelf();
        }

        protected override void ClearUIComponents()
        {
            btn_MaskClose = null;
            btn_Less = null;
            if_Count = null;
            btn_More = null;
            btn_OK = null;
            mData = null;
        }

        /// <summary>
        /// The setter keeps mUIData in step with the typed copy, and the getter never returns null.
        /// </summary>
        UIItemSplitPopData mData
        {
            get { return mPrivateData ?? (mPrivateData = new UIItemSplitPopData()); }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
