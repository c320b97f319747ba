/*
 * Shows a buff tooltip above and to the right of a target element, filling the description
 * template with comma-separated values and resizing the "bg" child before positioning it.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
	public partial class UIBuffInfoPopData : UIPanelData
	{
	}
	public partial class UIBuffInfoPop : UIPanel
	{
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIBuffInfoPopData ?? new UIBuffInfoPopData();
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

		public void UpdateBuffInfoUI(string title,string desc,string functionValue,RectTransform TargetUI)
		{
			Show();
			text_Title.text = title;
			// functionValue "5,3" turns desc "Heal {0} for {1}" into "Heal 5 for 3"; a placeholder
			// beyond the split count throws FormatException.
			text_Contont.text = string.Format(desc, functionValue.Split(','));
			RectTransform rectTransform = this.transform.Find("bg").GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
			Vector3 originPos = TargetUI.position;
			rectTransform.position = originPos;
			//位置调整:尽量让信息框在右上方
			float width = TargetUI.rect.width / 2;
			float panalWidth = rectTransform.rect.width / 2;
			rectTransform.anchoredPosition += new Vector2(width + panalWidth, 0);
			float height = TargetUI.rect.height / 2;
			float panalHeight = rectTransform.rect.height / 2;
			// Target height 80 and panel 200 give a rise of 40+100 = 140, so the panel's bottom
			// meets the target's top.
			rectTransform.anchoredPosition += new Vector2(0, height + panalHeight);
		}
	}
}
