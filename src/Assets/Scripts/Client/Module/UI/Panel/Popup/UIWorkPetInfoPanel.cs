/*
 * Shows a live info card for a pet at work. OnInit plays a fade-and-scale entrance on
 * Pin_RightTop, fills the icon and title from PetData, then registers three per-frame callbacks
 * that rewrite the mood percentage, work state and efficiency for as long as the panel's
 * GameObject exists. The data must carry non-null PetData and WorkFsm, since both are read at once
 * or every frame. OnClose kills the entrance tweens and recycles the resource loader.
 */
using System;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Torvibex
{
	public class UIWorkPetInfoPanelData : UIPanelData
	{
		public PetData PetData;
		public FSM<PetWorkState> WorkFsm;
		public Work Work;
	}
	public class UIWorkPetInfoPanel : UIPanel
	{
        // 定义全局变量
        
        ResLoader mResLoader;
        GameObject mManageSkillIconPrefab;
        public const string Name = nameof(UIWorkPetInfoPanel);
        [SerializeField]
        public RectTransform Pin_RightTop;
        [SerializeField]
        public Text text_San;
        [SerializeField]
        public Text text_Title;
        [SerializeField]
        public Image img_Icon;
        [SerializeField]
        public Text text_State;
        [SerializeField]
        public Text text_Efficiency;
        [SerializeField]
        public Text text_Skill;
        [SerializeField]
        public RectTransform ManageSkill;
        private UIWorkPetInfoPanelData mPrivateData = null;
        
        
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIWorkPetInfoPanelData ?? new UIWorkPetInfoPanelData();
            // Starts hidden and at 0.9 scale; both tween to full over 0.25 seconds.
            Pin_RightTop.GetComponent<CanvasGroup>().alpha = 0;
            Pin_RightTop.GetComponent<CanvasGroup>().DOFade(1, .25f);
            Pin_RightTop.localScale = Vector3.one * 0.9f;
            Pin_RightTop.DOScale(1,.25f);
            
            
            // 初始化变量
            mResLoader = ResLoader.Allocate();
            mManageSkillIconPrefab = mResLoader.LoadSync<GameObject>("img_ManageSkillIcon");
            img_Icon.sprite = mResLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(
                 mData.PetData.GetInfoData().Icon);
            // An empty NickName falls back to the pet's localized config name.
            text_Title.text = mData.PetData.NickName=="" ? mData.PetData.GetInfoData().Name.Localized() : mData.PetData.NickName ;
            // Multiplying by 1f forces float division; mood 45 of max 60 gives 0.75, shown as
            // "75%".
            var PetMoodMax = mData.PetData.GetMoodMax() * 1f;
            text_San.text = $"{Mathf.RoundToInt(mData.PetData.CurrentMood/PetMoodMax*100)}%";
            ActionKit.OnUpdate.Register(() =>
            {
                text_San.text = $"{Mathf.RoundToInt(mData.PetData.CurrentMood/PetMoodMax*100)}%";
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            ActionKit.OnUpdate.Register(() =>
            {
                var petState = mData.WorkFsm.CurrentStateId.ToString().Localized();
                // The work's skill is added as " -> skill" only when a Work is set and the pet is
                // going to its work position or working.
                var curWork = mData.Work!=null && (mData.WorkFsm.CurrentStateId == PetWorkState.GoToWorkPosition || mData.WorkFsm.CurrentStateId == PetWorkState.Working) ? $" -> {mData.Work.ManageSkill.ToString().Localized()}" : "";
                text_State.text = string.Format("状态：{0}{1}".Localized(), petState, curWork);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            ActionKit.OnUpdate.Register(() =>
            {
                // A correction of 1.25 is shown as "125%".
                text_Efficiency.text = string.Format("修正：{0}%".Localized(),
                    Mathf.RoundToInt(mData.PetData.WorkSpeedCorrection * 100));
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
            // ManageSkill
            {
                // Clears any icons already under ManageSkill before adding one per skill, so the
                // row matches the pet's current skills.
                ManageSkill.DestroyChildren();
                foreach (var skill in mData.PetData.ManageSkills)
                {
                    mManageSkillIconPrefab.InstantiateWithParent(ManageSkill).Self(s =>
                    {
                        s.GetComponent<img_ManageSkillIcon>().Init(skill.skillId, skill.level);
                    });
                }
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
            // Stops the entrance tweens so they do not keep running on a closing panel.
            Pin_RightTop.DOKill();
            Pin_RightTop.GetComponent<CanvasGroup>().DOKill();
            mResLoader.Recycle2Cache();
            mResLoader = null;
            mManageSkillIconPrefab = null;
        }
        
        public void ClosePanel()
        {
            CloseSelf();
        }

        protected override void ClearUIComponents()
        {
            Pin_RightTop = null;
            text_San = null;
            text_Title = null;
            img_Icon = null;
            text_State = null;
            text_Efficiency = null;
            text_Skill = null;
            ManageSkill = null;
            
            mData = null;
        }

        public UIWorkPetInfoPanelData Data => mData;
        
        UIWorkPetInfoPanelData mData
        {
            // Lazily creates empty data, so Data is never null.
            get => mPrivateData ?? (mPrivateData = new UIWorkPetInfoPanelData());
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
