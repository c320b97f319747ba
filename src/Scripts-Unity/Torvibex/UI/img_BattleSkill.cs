/*
 * Shows a battle skill entry: element icon and background, name and cost, all looked up by
 * BattleSkillID. Hovering shows the skill info popup anchored to this entry, and leaving hides
 * every popup.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class img_BattleSkill : ViewController, IController, ICanGetModel
	{
        public int BattleSkillID;

        public Image img_ElementBg;
        public Image img_Element;
        public Text text_Name;
        public Text text_Spend;
        public Button SelfButton;

		/// <summary>
		/// BattleSkillID must be set first. Both element sprite names come from the skill's Element
		/// value.
		/// </summary>
		public void Refresh()
		{
			var skillInfo=this.GetModel<ConfigModel>().GetTable().TBBattleSkill.DataMap[BattleSkillID];
			this.img_Element.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXing_"+skillInfo.Element);
			this.img_ElementBg.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu).GetSprite("UI_ChongWu_ShuXingDi_"+skillInfo.Element);
			this.text_Name.text = skillInfo.Name.Localized();
			this.text_Spend.text =skillInfo.Spend.ToString();
            //Hover进入子弹技能信息小弹窗
            EventTrigger.Entry hover = new EventTrigger.Entry();
            hover.eventID = EventTriggerType.PointerEnter;
            hover.callback.AddListener(data =>
            {
                Pointer.Instance.BattleSkillInfoPop.UpdateBattleSkillInfoUI(BattleSkillID,this.gameObject.GetComponent<RectTransform>());
            });
            this.GetComponent<EventTrigger>().triggers.Add(hover);
            EventTrigger.Entry hoverExit = new EventTrigger.Entry();
            hoverExit.eventID = EventTriggerType.PointerExit;
            hoverExit.callback.AddListener(data =>
            {
                Pointer.Instance.HideAllPop();
            });
            this.GetComponent<EventTrigger>().triggers.Add(hoverExit);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
