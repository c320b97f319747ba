/*
 * Shows a buff's icon from the icon atlas and drives the shared buff popup through EventTrigger
 * entries. Entering fills the popup with the buff's localized title and description, its function
 * value and this icon's RectTransform; leaving hides the popup. The handlers read the buff each
 * time they fire, so the popup shows the values current at hover time.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
	public class PlayerBuffIcon : ViewController, IController
	{
		public Image SelfImage;
		public void Init(BuffBase buffBase)
		{
			SelfImage.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(buffBase.GetBuffIconName());

			
			EventTrigger.Entry entry2 = new EventTrigger.Entry();
			entry2.eventID = EventTriggerType.PointerEnter;
			entry2.callback.AddListener((data) =>
			{
				Pointer.Instance.BuffInfoPop.UpdateBuffInfoUI(buffBase.GetBuffTitle().Localized(), buffBase.GetBuffDesc().Localized(), buffBase.GetBuffFunctionValue(), this.gameObject.GetComponent<RectTransform>());
			});
			// The object must carry an EventTrigger component.
			GetComponent<EventTrigger>().triggers.Add(entry2);

			EventTrigger.Entry entry3 = new EventTrigger.Entry();
			entry3.eventID = EventTriggerType.PointerExit;
			entry3.callback.AddListener((data) =>
			{
				Pointer.Instance.BuffInfoPop.Hide();
			});
			GetComponent<EventTrigger>().triggers.Add(entry3);
		}

		IArchitecture IBelongToArchitecture.GetArchitecture()
		{
			return Game.Interface;
		}
	}
}
