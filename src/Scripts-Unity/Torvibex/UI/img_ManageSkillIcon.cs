/*
 * Shows a management skill icon with its level text. Hovering opens the management-skill popup for
 * this skill and level, and leaving hides only that popup.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class img_ManageSkillIcon : ViewController, IController, ICanGetModel
	{
        /// <summary>
        /// skillID is cast to ManageSkillType to key the table. The object needs an Image, a child
        /// Text and an EventTrigger.
        /// </summary>
        public void Init(int skillID, int skillLevel)
        {
            var skillAtlas = this.GetModel<ConfigModel>().GetTable().TBManageSkill.DataMap[(cfg.pet.ManageSkillType)skillID]; 
            var resLoad = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_ChongWu);
            this.GetComponent<Image>().sprite = resLoad.GetSprite(skillAtlas.Icon);
            this.GetComponentInChildren<Text>().text = skillLevel.ToString();

            //hover进入小弹窗提示
            EventTrigger.Entry hover = new EventTrigger.Entry();
            hover.eventID = EventTriggerType.PointerEnter;
            hover.callback.AddListener(data =>
            {
                // The hover handler reuses the skillID and skillLevel passed to Init, so calling
                // Init again adds another pair of handlers.
                Pointer.Instance.ManageSkillInfoPop.UpdateManageSkillInfoUI(skillID, skillLevel, this.gameObject.GetComponent<RectTransform>()); 
            });
            this.GetComponent<EventTrigger>().triggers.Add(hover);

            EventTrigger.Entry hoverExit = new EventTrigger.Entry();
            hoverExit.eventID = EventTriggerType.PointerExit;
            hoverExit.callback.AddListener(data =>
            {
                Pointer.Instance.ManageSkillInfoPop.Hide();
            });
            this.GetComponent<EventTrigger>().triggers.Add(hoverExit);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Architecture<Game>.Interface;
        }
    }
}
