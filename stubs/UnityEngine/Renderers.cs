// Stand-in for UnityEngine components that only show or play (SpriteRenderer, Canvas, CanvasGroup, Animator, AudioSource, AudioListener, ParticleSystem): state only, no output.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>No animation data: each played state is a one-second clip on the frame clock; parameters are stored.</summary>
    public class Animator : Behaviour
    {
        const float ClipLength = 1f;
        readonly Dictionary<string, object> mParams = new Dictionary<string, object>();
        float mStateTime = float.NaN;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => mStateTime = Time.time - normalizedTime * ClipLength;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo
        {
            length = ClipLength, speed = 1f, normalizedTime = float.IsNaN(mStateTime) ? 0f : (Time.time - mStateTime) * speed / ClipLength
        };
        public void SetTrigger(string name) => mParams[name] = true;
        public void SetBool(string name, bool v) => mParams[name] = v;
        public bool GetBool(string name) => mParams.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float v) => mParams[name] = v;
        public float GetFloat(string name) => mParams.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int v) => mParams[name] = v;
        public int GetInteger(string name) => mParams.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class AudioSource : Behaviour
    {
        float mStarted = float.NaN;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>True from Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying => !float.IsNaN(mStarted) && (loop || clip == null || Time.time - mStarted < clip.length);
        public void Play() => mStarted = Time.time;
        public void Stop() => mStarted = float.NaN;
    }

    public class AudioListener : Behaviour { }

    public struct ParticleSystemMinMaxCurve
    {
        public float constant;
        public static implicit operator ParticleSystemMinMaxCurve(float f) => new ParticleSystemMinMaxCurve { constant = f };
    }

    public class ParticleSystem : Component
    {
        float mRate = 10f;
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem mSystem;
            internal EmissionModule(ParticleSystem s) { mSystem = s; }
            public ParticleSystemMinMaxCurve rateOverTime { get => mSystem.mRate; set => mSystem.mRate = value.constant; }
        }
    }
}
