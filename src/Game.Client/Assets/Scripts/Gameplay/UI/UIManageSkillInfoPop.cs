/*
 * Fills a popup with a management skill's localized name, level and effect text, then places it
 * below and to the right of a target UI element. The skill's row comes from the TBManageSkill
 * config table, keyed by the skill ID. Most skills show a work speed scaled by a per-level bonus,
 * while skill 9 shows an item count per handling instead.
 */
using QFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using cfg;
using cfg.pet;
using DG.Tweening;
using UnityEngine.U2D;
using cfg.item;


namespace Torvibex
{
    public class UIManageSkillInfoPopData : UIPanelData
    {
    }

    public class UIManageSkillInfoPop : UIPanel
    {
        public const string Name = "UIManageSkillInfoPop";

        [SerializeField]
        public Text text_Title;

        [SerializeField]
        public Text text_Level;

        [SerializeField]
        public Text text_Contont;

        public UIManageSkillInfoPopData Data => mData;

        UIManageSkillInfoPopData mPrivateData = null;

        protected override void OnInit(IUIData uiData = null)
        {
            mData = uiData as UIManageSkillInfoPopData ?? new UIManageSkillInfoPopData();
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
        /// level starts at 1, because it indexes the per-level arrays at level - 1.
        /// </summary>
        public void UpdateManageSkillInfoUI(int skillID,int level,RectTransform TargetUI)
        {
            Show();
            // The int ID is cast to ManageSkillType to key the table, so it must have a row there.
            var skillCfg = this.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[(ManageSkillType)skillID];
            text_Title.text = skillCfg.ManageSkillType.ToString().Localized();
            text_Level.text = string.Format("Lv.<color=#6BBAFF>{0}</color>", level);
            // IDs outside 0 to 11 leave text_Contont as it was.
            switch (skillID)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 10:
                case 11:
                    // Work speed grows by the level's bonus fraction: a WorkSpeed of 2 with a
                    // bonus of 0.5 at that level shows +3.
                    text_Contont.text = skillCfg.Desc.Localized() + string.Format("\n{0}: <color=#6BBAFF>+{1}{2}</color>", "WorkSpeed".Localized(), skillCfg.WorkSpeed*(1 + skillCfg.SkillLevelAndEfficiencyUp[level-1]), "/s".Localized());
                    break;
                case 9:
                    text_Contont.text = skillCfg.Desc.Localized() + string.Format("\n{0}: <color=#6BBAFF>{1}{2}</color>", "WorkSpeed".Localized(), skillCfg.MovingLevelAndItemCount[level - 1], "pc/handling".Localized());
                    break;
            }

            //设置位置
            var bg = this.transform.Find("bg").GetComponent<RectTransform>();
            // Rebuilds the layout first so that bg.rect reflects the size of the text just set
            // before it is used for placement.
            LayoutRebuilder.ForceRebuildLayoutImmediate(bg);
            //将 bg 面板放在指定 UI 的右下方
            Vector3 besideTarget = TargetUI.position;
            bg.position = besideTarget;
            float targetWidth = TargetUI.rect.width / 2f;
            float bgWidth = bg.rect.width / 2f;
            bg.anchoredPosition += new Vector2(targetWidth + bgWidth, 0f);

            float targetHeight = TargetUI.rect.height / 2f;
            float bgHeight = bg.rect.height / 2f;
            // Moves bg down by half of each height; with heights of 40 and 120 that is 80, which
            // puts bg's top at the target's bottom when the pivots are centered.
            bg.anchoredPosition += new Vector2(0f, -targetHeight - bgHeight);
        }

        protected override void ClearUIComponents()
        {
            text_Title = null;
            text_Level = null;
            text_Contont = null;
            mData = null;
        }

        UIManageSkillInfoPopData mData
        {
            get { return mPrivateData ?? (mPrivateData = new UIManageSkillInfoPopData()); }
            set
            {
                mUIData = value;
                mPrivateData = value;
            }
        }
    }
}
