/*
 * Shows a loading screen in one of two modes, chosen by LoadingAnimationPrefabName. With no prefab
 * name, the built-in Def_Ani fades in over 0.25 seconds. Otherwise the named prefab is
 * instantiated and its "_0" state is played. LoadingAction runs once the intro has finished, and
 * the caller later ends the screen with EndLoad, which plays the matching outro and then calls
 * CloseSelf.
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
    public class UILoadingPanelData : UIPanelData
    {
        public string LoadingAnimationPrefabName;
        public string LoadingAnimationName;
        public System.Action LoadingAction;
        public string TitleText;
    }

    public class UILoadingPanel : UIPanel
    {
        public const string Name = "UILoadingPanel";

        [SerializeField]
        public RectTransform Def_Ani;

        [SerializeField]
        public Text text_Title;

        public UILoadingPanelData Data => mData;

        UILoadingPanelData mPrivateData = null;


        Animator mAnimator;
        bool mLoading;

        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UILoadingPanelData ?? new UILoadingPanelData();

            // A missing or empty prefab name selects the built-in animation; EndLoad repeats this
            // test so both phases use the same mode.
            if (mData.LoadingAnimationPrefabName.IsNullOrEmpty() || mData.LoadingAnimationPrefabName == "")
            {
                Def_Ani.Show();
                Def_Ani.GetComponent<CanvasGroup>().alpha = 0;
                Def_Ani.GetComponent<CanvasGroup>().DOFade(1, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    // The loading work starts only when the fade-in completes and the screen is
                    // fully opaque.
                    mData.LoadingAction?.Invoke();
                });
                // The title is enabled only for text that is not empty; otherwise text_Title keeps
                // whatever state the prefab gave it.
                if (mData.TitleText != "")
                {
                    text_Title.enabled = true;
                    text_Title.text = mData.TitleText;
                }
            }
            else
            {
                Def_Ani.Hide();

                // The custom prefab must carry an Animator, because PlayCustomAnimation uses it
                // immediately.
                ResLoader.Allocate().LoadSync<GameObject>(mData.LoadingAnimationPrefabName).InstantiateWithParent(transform).Self((s) =>
                {
                    mAnimator = s.GetComponent<Animator>();
                    PlayCustomAnimation();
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
        }

        /// <summary>
        /// Plays the state named LoadingAnimationName plus "_0", then waits the clip length divided
        /// by playback speed before running LoadingAction; a 2 second clip at speed 0.5 waits 4
        /// seconds.
        /// </summary>
        private void PlayCustomAnimation()
        {
            mAnimator.Play(mData.LoadingAnimationName + "_0");
            ActionKit.Delay(mAnimator.GetCurrentAnimatorStateInfo(0).length / mAnimator.GetCurrentAnimatorStateInfo(0).speed, () =>
            {
                mData.LoadingAction?.Invoke();
            }).StartGlobal();
        }

        /// <summary>
        /// delay applies only to the built-in fade-out; the custom outro starts at once.
        /// </summary>
        public void EndLoad(float delay = 0.25f)
        {
            if (mData.LoadingAnimationPrefabName.IsNullOrEmpty() || mData.LoadingAnimationPrefabName == "")
            {
                Def_Ani.GetComponent<CanvasGroup>().alpha = 1;
                Def_Ani.GetComponent<CanvasGroup>().DOFade(0, 0.25f).SetEase(Ease.Linear).SetDelay(delay).OnComplete(() =>
                {
                    CloseSelf();
                });
            }
            else
            {
                mAnimator.Play(mData.LoadingAnimationName + "_1");
                // One frame passes before the state info is read, so the length comes from the
                // "_1" state just requested rather than the state it replaces.
                ActionKit.DelayFrame(1, () =>
                {
                    ActionKit.Delay(mAnimator.GetCurrentAnimatorStateInfo(0).length / mAnimator.GetCurrentAnimatorStateInfo(0).speed, () =>
                    {
                        CloseSelf();
                    }).StartGlobal();
                }).StartGlobal();
            }
        }

        protected override void ClearUIComponents()
        {
            Def_Ani = null;
            text_Title = null;
            mData = null;
        }

        UILoadingPanelData mData
        {
            get { return mPrivateData ?? (mPrivateData = new UILoadingPanelData()); }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
