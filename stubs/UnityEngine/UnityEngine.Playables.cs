// Stand-in for UnityEngine.Playables: a PlayableDirector plays for `duration` seconds, then stops and fires `stopped`.
using System;

namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing }

	public class PlayableDirector : MonoBehaviour
	{
		public double duration, time;
		public PlayState state { get; private set; }
		public event Action<PlayableDirector> played, stopped;

		public void Play() { state = PlayState.Playing; played?.Invoke(this); }
		public void Pause() { state = PlayState.Paused; }
		public void Stop() { state = PlayState.Paused; time = 0; stopped?.Invoke(this); }

		private void Update()
		{
			if (state != PlayState.Playing) return;
			time += Time.deltaTime;
			if (time >= duration) Stop();
		}
	}
}
