/*
 * Shows a status condition tooltip below and to the right of a target element. The localized title
 * and description come from TBConditions, with an optional remaining-rounds line.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using cfg.pet;

namespace Torvibex
{
	public partial class UIConditionInfoPopData : UIPanelData
	{
	}
	public partial class UIConditionInfoPop : UIPanel
	{
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIConditionInfoPopData ?? new UIConditionInfoPopData();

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
		public void UpdateConditionInfoUI(ConditionsType conditionType, int round, RectTransform TargetUI)
		{
			Show();
            var conditionTable = Game.Interface.GetModel<ConfigModel>().GetTable().TBConditions;

            text_Title.text = conditionType.ToString().Localized();
			// Rounds of 0 or less blank the line; the template is localized before formatting so a
			// translation keeps its {0}.
			text_Round.text = round > 0 ? string.Format("剩余回合: <color=#6BBAFF>{0}</color>".Localized(), round) : "";
            text_Contont.text = conditionTable[conditionType].Desc.Localized();
            RectTransform rectTransform = this.transform.Find("bg").GetComponent<RectTransform>();
            // The panel sizes read below depend on this rebuild picking up the new text.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            Vector3 originPos = TargetUI.position;
            rectTransform.position = originPos;
            //位置调整:信息框放在右下方
            float width = TargetUI.rect.width / 2;
            float panalWidth = rectTransform.rect.width / 2;
            rectTransform.anchoredPosition += new Vector2(width + panalWidth, 0);
			float height = TargetUI.rect.height / 2;
			float panalHeight = rectTransform.rect.height / 2;
			// Target height 80 and panel 200 give a drop of 40+100 = 140, so the panel's top meets
			// the target's bottom.
			rectTransform.anchoredPosition += new Vector2(0, -height - panalHeight);

		}
	}
}
