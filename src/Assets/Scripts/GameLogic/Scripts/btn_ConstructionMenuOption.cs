/*
 * Sets up a build menu button for one construction config row. Init looks up the row and checks
 * its unlock flag. A locked entry gets its Button disabled and stops there, so it has no icon,
 * hover popup or click handler. An unlocked entry shows its icon, a count/limit badge and a hover
 * info popup. Clicking it reports the config ID and marks the button selected, and IsLimit tells
 * callers whether the upper limit is reached.
 */
using cfg.construction;
using QFramework;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using UnityEngine.UI;

namespace Torvibex
{
    public class btn_ConstructionMenuOption : ViewController
    {
        public System.Action<int> OnClick;

        int mConfigID;
        /// <summary>
        /// True only when the row has a limit and the built count equals it.
        /// </summary>
        bool mIsLimit;

        public Image img_Selected;
        public Image img_Icon;
        public Image img_Limit;
        public Image img_Lock;

        public void Init(int configID)
        {
            mConfigID = configID;
            // configID must exist in TBConstruction; Find returns null otherwise and data is used
            // without a check.
            var data = this.GetModel<ConfigModel>().GetTable().TBConstruction.DataList.Find(d => d.Id == mConfigID);

            //解锁判定
            bool isUnLock = Architecture<Game>.Interface.SendQuery(new Query_GetGameStateFlag<bool>()
            {
                Key = $"{ConfigModel.Flag_PlayerModel_ConstructionLock}_{configID}"
            });
            // On this early return img_Lock stays as the prefab left it, since it is hidden only
            // further down.
            if (data.NeedLock && !isUnLock)
            {
                GetComponent<Button>().enabled = false;
                return;
            }

            img_Icon.sprite = ResLoader.Allocate().LoadSync<SpriteAtlas>("Icon").GetSprite(data.Icon);

            //限制数量
            int limitCount = this.SendQuery(new Query_ConstructionCount() { ConstructionConfigID = configID });
            int limitUp = data.UpperLimit;
            // An UpperLimit of -1 means unlimited: no badge and never limited.
            if (limitUp == -1)
            {
                mIsLimit = false;
                img_Limit.Hide();
            }
            else
            {
                // With 3 built and a limit of 5 the badge reads "3/5" in white. At "5/5" the text
                // keeps the prefab color and mIsLimit becomes true.
                img_Limit.transform.GetComponentInChildren<Text>().text = $"{limitCount}/{limitUp}";
                if (limitCount < limitUp)
                {
                    img_Limit.transform.GetComponentInChildren<Text>().color = Color.white;
                }
                mIsLimit = (limitCount == limitUp);
            }

            //对应的信息悬浮框
            var entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback.AddListener((eventData) =>
            {
                Pointer.Instance.FloatingPop.UpdateConstructionInfoUI(mConfigID, gameObject.GetComponent<RectTransform>());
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

            img_Lock.Hide();
            GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClick?.Invoke(mConfigID);
                // The button only turns its own highlight on; nothing in this class turns it off
                // again.
                SwitchSelect(true);
            });
        }

        public bool IsLimit()
        {
            return mIsLimit;
        }

        public void SwitchSelect(bool on)
        {
            img_Selected.enabled = on;
        }
    }
}
