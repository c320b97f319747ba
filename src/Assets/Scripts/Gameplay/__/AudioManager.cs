/*
 * Provides an object, created on first use and kept across scene loads, that supplies its own
 * AudioListener only when no other listener is active and enabled. CheckAudioListener adds that
 * listener and sets its state. LateUpdate rechecks every frame while the listener is on and
 * switches it off once another listener returns.
 */
using System.Linq;
using UnityEngine;

namespace Torvibex
{
	// 全局音频: 玩家(带AudioListener)被隐藏时由这里收听, 避免场景里没有AudioListener
	public class AudioManager : MonoBehaviour
	{
		private static AudioManager mInstance;

		public static AudioManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = new GameObject(nameof(AudioManager)).AddComponent<AudioManager>();
					DontDestroyOnLoad(mInstance.gameObject);
				}
				return mInstance;
			}
		}

		private AudioListener mAudioListener;

		private void Awake()
		{
			mInstance = this;
		}

		private void LateUpdate()
		{
			// 其他AudioListener恢复后交还
			if (mAudioListener != null && mAudioListener.enabled)
				CheckAudioListener();
		}

		public void CheckAudioListener()
		{
			if (mAudioListener == null)
				mAudioListener = gameObject.AddComponent<AudioListener>();
			mAudioListener.enabled = !FindObjectsOfType<AudioListener>().Any(l => l != mAudioListener && l.isActiveAndEnabled);
		}
	}
}
