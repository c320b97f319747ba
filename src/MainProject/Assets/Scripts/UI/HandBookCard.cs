/*
 * Sets up a handbook card from an icon name and a name key. A hidden entry gets a half-transparent
 * black icon and the name "?", and no pointer handlers are added. A visible entry adds
 * PointerEnter and PointerExit entries to the object's EventTrigger. These forward to the public
 * actions, which callers can set any time before the hover happens.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class HandBookCard : ViewController, IController
    {
        public Action PointerEnterAction;
        public Action PointerExitAction;
        public Image img_Icon;
        public Text text_Name;

        public void Init(string icon, string name, bool hide)
        {
            var resLoader = ResLoader.Allocate();
            img_Icon.sprite = resLoader.LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(icon);
            // The localized name is written even for hidden cards and is then replaced by "?".
            text_Name.text = name.Localized();
            if (hide)
            {
                var color = Color.black;
                // Black with alpha 0.5 shows the icon as a dark, see-through silhouette.
                color.a = .5f;
                img_Icon.color = color;
                text_Name.text = "?";
                return;
            }


            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerEnter;
            entry2.callback.AddListener((data) =>
            {
                PointerEnterAction?.Invoke();
            });
            // The object must carry an EventTrigger component.
            GetComponent<EventTrigger>().triggers.Add(entry2);

            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            entry3.eventID = EventTriggerType.PointerExit;
            entry3.callback.AddListener((data) =>
            {
                PointerExitAction?.Invoke();
            });
            GetComponent<EventTrigger>().triggers.Add(entry3);

        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
