/*
 * Map entry tile. On Start it reads the TbMap entry for MapID, fades cv_Mask in on pointer enter
 * and out on pointer exit, and makes the button open this map through UIMapPanel.
 */
using DG.Tweening;
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Torvibex
{
    public class SecondaryMap : MonoBehaviour
    {
        public int MapID;
        public CanvasGroup cv_Mask;
        public Button btn_EnterSecondaryMap;
        public Text text_SecondaryMapName;
        public EventTrigger EventTrigger;

        private void Start()
        {
            // The table entry is fetched and then discarded. Only the indexer call on MapID takes
            // effect.
            _ = Game.Interface.GetModel<ConfigModel>().GetTable().TbMap.DataMap[MapID];
            EventTrigger.Entry entry_PointerEnter = new EventTrigger.Entry();
            entry_PointerEnter.eventID = EventTriggerType.PointerEnter;
            entry_PointerEnter.callback.AddListener((data) =>
            {
                // Killing the running fade first stops quick enter/exit sequences from leaving two
                // fades fighting over the alpha.
                cv_Mask.DOKill();
                cv_Mask.DOFade(1, 0.2f);
            });
            EventTrigger.triggers.Add(entry_PointerEnter);

            EventTrigger.Entry entry_PointerExit = new EventTrigger.Entry();
            entry_PointerExit.eventID = EventTriggerType.PointerExit;
            entry_PointerExit.callback.AddListener((data) =>
            {
                cv_Mask.DOKill();
                cv_Mask.DOFade(0, 0.2f);
            });
            EventTrigger.triggers.Add(entry_PointerExit);

            btn_EnterSecondaryMap.onClick.AddListener(() =>
            {
                UIKit.GetPanel<UIMapPanel>().EnterSecondaryMap(MapID);
            });
        }
    }
}
