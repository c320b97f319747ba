/*
 * Plays the sound whose ID is AudioID once when the object starts, looking it up in the config
 * audio table; unknown IDs play nothing.
 */
using QFramework;
using UnityEngine;
namespace Torvibex
{
    public class EffectAudioPlay : MonoBehaviour
    {
        public int AudioID;
        public void Start()
        {
            if (Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap.ContainsKey(AudioID))
            {
                AudioKit.PlaySound(Architecture<Game>.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[AudioID].AudioName);
            }
        }
    }
}
