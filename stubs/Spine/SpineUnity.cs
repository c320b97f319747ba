// Stand-in for spine-unity: SkeletonAnimation (world) and SkeletonGraphic (UI) components that tick their AnimationState each frame; no art.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    internal static class SpineState
    {
        // A component cloned by Instantiate shares its prefab's state objects; it makes its own on first use.
        internal static void Ensure(object owner, ref Skeleton skeleton, ref AnimationState state)
        {
            if (state != null && state.mOwner == owner) return;
            skeleton = new Skeleton();
            state = new AnimationState { mOwner = owner };
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;
        private Skeleton mSkeleton;
        private AnimationState mState;

        public Skeleton Skeleton { get { SpineState.Ensure(this, ref mSkeleton, ref mState); return mSkeleton; } }
        public Skeleton skeleton => Skeleton;
        public AnimationState AnimationState { get { SpineState.Ensure(this, ref mSkeleton, ref mState); return mState; } }

        // Track 0's animation; setting a name starts it (with `loop`), setting "" clears the track.
        public string AnimationName
        {
            get => AnimationState.GetCurrent(0)?.Animation.Name;
            set
            {
                if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0);
                else AnimationState.SetAnimation(0, value, loop);
            }
        }

        void Update() => AnimationState.Update(Time.deltaTime);
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        private Skeleton mSkeleton;
        private AnimationState mState;

        public Skeleton Skeleton { get { SpineState.Ensure(this, ref mSkeleton, ref mState); return mSkeleton; } }
        public AnimationState AnimationState { get { SpineState.Ensure(this, ref mSkeleton, ref mState); return mState; } }

        void Update() => AnimationState.Update(Time.deltaTime);
    }
}
