/*
 * Panel that shows the progress of a work task. On init it fades and scales in, loads the worker
 * entry prefab and icon through a resource loader, and keeps the title localized as the language
 * changes. ProgressUpdate divides the change since its last call by Time.deltaTime, so its speed
 * is only correct when called once per frame. UpdateWorker rebuilds the worker list. Closing kills
 * the tweens and releases the loader.
 */
using System.Collections.Generic;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class UIWorkProgressPanel : UIPanel
    {
        public const  string Name = "UIWorkProgressPanel";
        private       ResLoader mResLoader;
        private       GameObject mPetWorkInfoPrefab;
        /// <summary>
        /// Progress from the previous ProgressUpdate call. It starts at 0, so the first call
        /// measures its speed from zero.
        /// </summary>
        private       float mLastValue;

        [SerializeField] public RectTransform Pin_RightTop;
        [SerializeField] public Text text_Title;
        [SerializeField] public Text text_Timestr;
        [SerializeField] public Image img_Icon;
        [SerializeField] public RectTransform WorkerListContent;
        [SerializeField] public Slider WeightBarSlider;
        [SerializeField] public Text text_Percent;
        [SerializeField] public Text text_WorkSpeed;

        protected override void OnInit(IUIData uiData = null)
        {
            // Missing or wrongly typed data is replaced with defaults, so reading AtlasName,
            // IconName or TitleKey never goes through a null data object.
            mData = uiData as UIWorkProgressPanelData ?? new UIWorkProgressPanelData();
            Pin_RightTop.GetComponent<CanvasGroup>().alpha = 0;
            Pin_RightTop.GetComponent<CanvasGroup>().DOFade(1.0f, 0.25f);
            Pin_RightTop.localScale = Vector3.one * 0.9f;
            Pin_RightTop.DOScale(1.0f, 0.25f);
            mResLoader = ResLoader.Allocate();
            mPetWorkInfoPrefab = mResLoader.LoadSync<GameObject>("PetWorkInfo");
            img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(mData.AtlasName).GetSprite(mData.IconName);
            UpdateTitle(); //前面赋值后马上更新，针对打开后只会调用一次更新的ui界面
            // The handler is unregistered when the GameObject is destroyed, so it never updates a
            // destroyed panel.
            TypeEventSystem.Global.Register<ChangeLanguageEvent>(e =>
            {
                UpdateTitle(); //监听事件更新
            }).UnRegisterWhenGameObjectDestroyed(gameObject); //绑定界面生命周期
        }

        private void UpdateTitle()
        {
            text_Title.text = mData.TitleKey.Localized();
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
            // Tweens are killed before resources are released; passing false stops them where they
            // are instead of jumping to the end.
            Pin_RightTop.DOKill(false);
            Pin_RightTop.GetComponent<CanvasGroup>().DOKill(false);
            mResLoader.Recycle2Cache();
            mResLoader = null;
            mPetWorkInfoPrefab = null;
        }

        private void CutDownTimeUpdate(float totalSeconds)
        {
            if (totalSeconds <= 0)
            {
                text_Timestr.text = "--:--:--";
                return;
            }
            // Example: 3725.4 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
            int hours   = Mathf.FloorToInt(totalSeconds / 3600);
            int minutes = Mathf.FloorToInt((totalSeconds % 3600) / 60);
            int seconds = Mathf.FloorToInt(totalSeconds % 60);
            text_Timestr.text = string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }
        
        /// <summary>
        /// 工作进度显示更新
        /// </summary>
        /// <param name="curValue"></param>
        /// <param name="targetValue"></param>
        public void ProgressUpdate(float curValue, float targetValue)
        {
            // Gain per second since the last call, clamped at 0 so a drop in progress never shows
            // a negative rate. Example: going from 12 to 12.5 in 0.05 s gives 10 per second.
            var velocity = Mathf.Max((curValue - mLastValue) / Time.deltaTime, 0);
            mLastValue = curValue;
            WeightBarSlider.value = curValue / targetValue;
            text_Percent.text = $"{Mathf.RoundToInt(curValue)}/{Mathf.RoundToInt(targetValue)}";
            // Remaining time is what is left divided by the speed: at 10 of 50 and 10 per second,
            // 4 seconds remain. With zero speed, 0 is passed and dashes are shown.
            CutDownTimeUpdate(velocity > 0 ? (targetValue - curValue) / velocity : 0);
            // The speed text changes at most once every ten frames and is rounded to one decimal.
            if (Time.frameCount % 10 == 0)
            {
                text_WorkSpeed.text = $"+{Mathf.Round(velocity * 10) / 10}/s";
            }
        }
        
        /// <summary>
        /// 建筑的工作角色列表信息更新
        /// </summary>
        /// <param name="petIDs"></param>
        public void UpdateWorker(List<string> petIDs)
        {
            // Old entries are destroyed first, so the list ends up matching petIDs exactly.
            WorkerListContent.DestroyChildren();
            foreach (var petID in petIDs)
            {
                mPetWorkInfoPrefab.InstantiateWithParent(WorkerListContent).Self(s =>
                {
                    s.GetComponent<PetWorkInfo>().Init(petID);
                });
            }
        }
        
        public void ClosePanel()
		{
			CloseSelf();
		}

        protected override void ClearUIComponents()
        {
            Pin_RightTop = null;
            text_Title = null;
            text_Timestr = null;
            img_Icon = null;
            WorkerListContent = null;
            WeightBarSlider = null;
            text_Percent = null;
            text_WorkSpeed = null;
            mData = null;
        }

        public UIWorkProgressPanelData Data
        {
            get { return mData; }
        }


        private UIWorkProgressPanelData mPrivateData = null;

        /// <summary>
        /// Reads never return null, because a default is created on first access; a write also
        /// stores the value in mUIData.
        /// </summary>
        private UIWorkProgressPanelData mData
        {
            get { return mPrivateData ?? (mPrivateData = new UIWorkProgressPanelData()); }
            set
            {
                mUIData        = value;
                mPrivateData = value;
            }
        }
    }
}
