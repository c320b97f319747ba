/*
 * On Start, plays as music the clip named by the audio config entry at AudioID.
 */
using QFramework;
using UnityEngine;

namespace Torvibex
{
	public class TimelineBGAudio : MonoBehaviour
	{
		public int AudioID;
		private void Start()
		{
			AudioKit.PlayMusic(Game.Interface.GetModel<ConfigModel>().GetTable().TBAudio.DataMap[AudioID].AudioName);
		}
		public void OnDestroy()
		{
		}
	}
}
