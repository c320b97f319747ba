/*
 * Drives one map tag icon. Hovering fades its mask in and leaving fades it out. A
 * MapTagStatsChangeEvent for the matching MapTagType shows or hides both the icon and the mask.
 * Start adds the hover entries to the icon's EventTrigger and registers the listener, which is
 * removed when this object is destroyed.
 */
using cfg.map;
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    public class MapTag : ViewController, IController
    {
        public cfg.map.MapTagType MapTagType;
        public Image img_TagIcon;
        public Image img_Mask;
        public EventTrigger img_TagIcon_ET;
        public CanvasGroup img_Mask_CG;

        void Start()
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((data) =>
            {
                // Killing the running fade first lets a quick enter or exit replace it rather than
                // compete with it. Each fade takes 0.2 seconds.
                img_Mask_CG.DOKill();
                img_Mask_CG.DOFade(1f, 0.2f);
            });
            
            // 将条目添加到EventTrigger的event
            img_TagIcon_ET.triggers.Add(entry);
            
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerExit;
            entry2.callback.AddListener((data) =>
            {
                img_Mask_CG.DOKill();
                img_Mask_CG.DOFade(0f, 0.2f);
            });
            
            // 将条目添加到EventTrigger的event
            img_TagIcon_ET.triggers.Add(entry2);

            TypeEventSystem.Global.Register<MapTagStatsChangeEvent>((eventData) =>
            {
                // Events for other tag types are ignored.
                if (eventData.MapTagType != MapTagType)
                {
                    return;
                }
                
                // Showing the mask leaves its CanvasGroup alpha as the last fade set it.
                if (eventData.TagOn)
                {
                    img_TagIcon.Show();
                    img_Mask.Show();
                }
                else
                {
                    img_TagIcon.Hide();
                    img_Mask.Hide();
                }
            })
                .UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
