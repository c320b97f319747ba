/*
 * Shows a battle skill from TBBattleSkill using BattleSkillID, which must be set before Refresh is
 * called. The two element sprites are chosen by adding the element value to two name prefixes in
 * the pet UI atlas, and the spend is shown as text. Hovering opens the shared skill popup anchored
 * on this option, and leaving hides all popups.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class SkillIEditOptions : ViewController, IController
	{
		public int BattleSkillID;
		public Image img_ElementBg;
		public Image img_Element;
		public Text text_Name;
		public Text text_Spend;
		public Button btn_Forget;
		public Button SelfButton;

		public void Refresh()
		{
			// The id must exist in the table.
			var config = this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[BattleSkillID];
			img_Element.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_" + config.Element);
			img_ElementBg.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXingDi_" + config.Element);
			text_Name.text = config.Name.Localized();
			text_Spend.text = config.Spend.ToString();


			EventTrigger.Entry entry2 = new EventTrigger.Entry();
			entry2.eventID = EventTriggerType.PointerEnter;
			entry2.callback.AddListener((data) =>
			{
				// The popup reads BattleSkillID when the hover happens, not when Refresh ran.
				Pointer.Instance.BattleSkillInfoPop.UpdateBattleSkillInfoUI(BattleSkillID, this.gameObject.GetComponent<RectTransform>());
			});
			// The object must carry an EventTrigger component.
			GetComponent<EventTrigger>().triggers.Add(entry2);

			EventTrigger.Entry entry3 = new EventTrigger.Entry();
			entry3.eventID = EventTriggerType.PointerExit;
			entry3.callback.AddListener((data) =>
			{
				Pointer.Instance.HideAllPop();
			});
			GetComponent<EventTrigger>().triggers.Add(entry3);
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
