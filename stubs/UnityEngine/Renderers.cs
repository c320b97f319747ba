// Stand-in for UnityEngine components that only show or play (SpriteRenderer, CanvasGroup, Animator, AudioSource, AudioListener, ParticleSystem): state only, no output.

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
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>No animation data: each played state is a one-second clip on the frame clock.</summary>
    public class Animator : Behaviour
    {
        const float ClipLength = 1f;
        float mStateTime = float.NaN;

        public float speed { get; set; } = 1f;
        /// <summary>
        /// Play ignores the state name and the layer and only restarts the clock, so any state that
        /// was played last gives the same state info. Unity's Animator switches to the named state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => mStateTime = Time.time - normalizedTime * ClipLength;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo
        {
            length = ClipLength, speed = 1f, normalizedTime = float.IsNaN(mStateTime) ? 0f : (Time.time - mStateTime) * speed / ClipLength
        };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public void Play() { }
        public void Stop() { }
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
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem mSystem;
            internal EmissionModule(ParticleSystem s) { mSystem = s; }
            public ParticleSystemMinMaxCurve rateOverTime { get => mSystem.mRate; set => mSystem.mRate = value.constant; }
        }
    }
}
