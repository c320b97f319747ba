/*
 * Plays configured sounds when the pointer presses or enters this UI object, looking each ID up in
 * the audio table and playing nothing when the ID has no entry.
 */
using QFramework;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Torvibex
{
    public class ButtonHoverSound : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
    {
        public int PointerClickAudioID;
        public int PointerEnterAudioID;
        public void OnPointerDown(PointerEventData eventData)
        {
            if (TBAudio.DataMap.ContainsKey(PointerClickAudioID))
                AudioKit.PlaySound(TBAudio.DataMap[PointerClickAudioID].AudioName);
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (TBAudio.DataMap.ContainsKey(PointerEnterAudioID))
                AudioKit.PlaySound(TBAudio.DataMap[PointerEnterAudioID].AudioName);

        }

        /// <summary>
        /// Fetched through the config model on every access instead of being stored in a field.
        /// </summary>
        public cfg.audio.TBAudio TBAudio => Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio;

    }
}
