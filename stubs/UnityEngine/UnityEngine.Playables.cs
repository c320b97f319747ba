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

		public bool playOnAwake = true;
		/// <summary>The timeline's signal at its end: the method of that name on the director's object is called (Unity: a SignalReceiver's reaction).</summary>
		public string endSignal;

		public void Play() { state = PlayState.Playing; played?.Invoke(this); }
		public void Stop()
		{
			state = PlayState.Paused; time = 0; stopped?.Invoke(this);
			if (!string.IsNullOrEmpty(endSignal))
				foreach (var mb in GetComponents<MonoBehaviour>())
					mb.GetType().GetMethod(endSignal, Type.EmptyTypes)?.Invoke(mb, null);
		}

		private void Start() { if (playOnAwake) Play(); }

		private void Update()
		{
			if (state != PlayState.Playing) return;
			time += Time.deltaTime;
			if (time >= duration) Stop();
		}
	}
}
