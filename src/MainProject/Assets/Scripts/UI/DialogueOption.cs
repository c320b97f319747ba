/*
 * Builds one selectable dialogue option. Init stores the option's index and click callback, fills
 * in the text and icon, and subscribes to the global event system. The callback runs when the
 * button is clicked, or when an enter event carries this option's index. A switch event scales up
 * and highlights only the option whose index matches, and resets all the others. Both event
 * listeners are removed when the game object is destroyed. Init must run before the option reacts
 * to any of these events.
 */
using System;
using QFramework;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class DialogueOption : ViewController, IController
    {
        /// <summary>
        /// Compared with the Index of both panel events, so each option on one panel needs a
        /// distinct index; otherwise several options react to the same event.
        /// </summary>
        private int mIndex;
        private Action mClickThisOptionAction;
        public Image img_Select;
        public Text text_Content;
        public Image img_Icon;
        public Button SelfButton;
        public PointerDotween_Scale SelfPointerDotween_Scale;

        public void Init(int index, string IconName, string content, Action clickThisOptionAction)
        {
            mIndex = index;
            mClickThisOptionAction = clickThisOptionAction;
            text_Content.text = content;
            // The icon is looked up by name in the common UI sprite atlas.
            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_UI_Common).GetSprite(IconName);

            SelfButton.onClick.AddListener(() =>
            {
                mClickThisOptionAction?.Invoke();
            });

            // Rebuilds the layout at once, so the option's size matches the new text within the
            // same frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

            TypeEventSystem.Global.Register<UIDialoguePanelEvent_SwitchOption>((evenData) =>
            {
                if (evenData.Index == mIndex)
                {
                    SelfPointerDotween_Scale.DOScale(SelfPointerDotween_Scale.Scale, .1f);
                    img_Select.enabled = true;
                }
                else
                {
                    SelfPointerDotween_Scale.DOScale(1, .1f);
                    img_Select.enabled = false;
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);

            TypeEventSystem.Global.Register<UIDialoguePanelEvent_EnterOption>((evenData) =>
            {
                if (evenData.Index == mIndex)
                {
                    mClickThisOptionAction?.Invoke();
                }
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
