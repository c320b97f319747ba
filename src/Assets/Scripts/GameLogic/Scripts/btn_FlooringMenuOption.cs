/*
 * Sets up a flooring menu button for one flooring config row. Init loads its icon from the shared
 * icon atlas, adds a hover info popup that hides again on pointer exit, and reports the config ID
 * on click. Unlike the construction button, a click does not select it: the highlight changes only
 * through SwitchSelect.
 */
using cfg.flooring;
using QFramework;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class btn_FlooringMenuOption : ViewController
    {
        public System.Action<int> OnClick;
        int mConfigID;
        public Image img_Selected;
        public Image img_Icon;

        public void Init(int configID)
        {
            mConfigID = configID;
            // configID must exist in TBFlooring, or data is null when its Icon is read.
            var data = this.GetModel<ConfigModel>().GetTable().TBFlooring.DataList.Find(d => d.Id == mConfigID);

            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>(ConfigModel.SpriteAtlas_Icon).GetSprite(data.Icon);

            //对应的信息悬浮框
            var entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback.AddListener((eventData) =>
            {
                Pointer.Instance.FloatingPop.UpdateFloorInfoUI(mConfigID, gameObject.GetComponent<RectTransform>());
            });
            GetComponent<EventTrigger>().triggers.Add(entry1);

            //鼠标离开控件删除信息弹出框
            var entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((eventData) =>
            {
                Pointer.Instance.HideAllPop();
            });
            GetComponent<EventTrigger>().triggers.Add(entry2);

            // Clicking only invokes OnClick; the caller decides which option is highlighted.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClick?.Invoke(mConfigID);
            });
        }

        public void SwitchSelect(bool on)
        {
            img_Selected.enabled = on;
        }
    }
}
