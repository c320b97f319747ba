/*
 * Shows a battle skill tooltip beside a target UI element. The localized name and description come
 * from TBBattleSkill, and the "bg" child is rebuilt so its size matches the new text. It is then
 * placed right of the target and top-aligned, with a fallback position if it would reach world y
 * 0.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
	public partial class UIBattleSkillInfoPopData : UIPanelData
	{
	}
	public partial class UIBattleSkillInfoPop : UIPanel
	{
		protected override void OnInit(IUIData uiData = null)
		{
			mData = uiData as UIBattleSkillInfoPopData ?? new UIBattleSkillInfoPopData();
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

		public void UpdateBattleSkillInfoUI(int skillID, RectTransform TargetUI)
		{
			Show();
			var skillData = Game.Interface.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[skillID];
			text_Title.text = (skillData.Name).Localized();
			text_Contont.text = (skillData.Desc).Localized();
			RectTransform rectTransform = this.transform.Find("bg").GetComponent<RectTransform>();
			// Without this rebuild, the rect sizes read below would still reflect the previous
			// text.
			LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
			Vector3 originPos = TargetUI.position;
			rectTransform.position = originPos;
			//位置调整:信息框放在右侧,顶部对齐
			float width = TargetUI.rect.width / 2;
			float panalWidth = rectTransform.rect.width / 2;
			// With centered pivots, a target 100 wide and a panel 300 wide give a 200 shift,
			// putting the panel's left edge on the target's right edge.
			rectTransform.anchoredPosition += new Vector2(width + panalWidth, 0);
			float height = TargetUI.rect.height / 2;
			float panalHeight = rectTransform.rect.height / 2;
			rectTransform.anchoredPosition += new Vector2(0, height - panalHeight);
			Vector3[] worldCorners = new Vector3[4];
			rectTransform.GetWorldCorners(worldCorners);
			foreach (var item in worldCorners)
			{
				// In the fallback the panel restarts from the target's position, moves 1 unit
				// further right, and rises by half its own height, so its bottom sits at the
				// target's centre.
				if (item.y <= 0)
				{
					rectTransform.position = originPos;
					rectTransform.anchoredPosition += new Vector2(width + panalWidth + 1, 0);
					height = TargetUI.rect.height / 2;
					panalHeight = rectTransform.rect.height / 2;
					rectTransform.anchoredPosition += new Vector2(0, panalHeight);
				}
			}
		}
	}
}
