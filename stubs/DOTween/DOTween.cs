// Stand-in for DOTween (DG.Tweening): tweens and sequences run on the engine frame clock (linear), reach their end value and fire OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Carries no fields of its own here, unlike DOTween's TweenerCore, which exposes start and end
    /// values, getter, setter and plugin options. The type arguments only shape the signature.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Eases are accepted; every tween runs linear here.
    public enum Ease { Linear, InOutSine, OutBack, OutElastic, OutQuart }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object mTarget;
        internal float mDelay, mPosition = -1f; // time since the tween began (delay included); -1 before its first step
        internal int mLoops = 1;
        internal LoopType mLoopType;
        internal bool mActive = true, mStarted, mNested, mPaused;
        internal TweenCallback mOnStart, mOnUpdate, mOnComplete;

        internal abstract float Length { get; } // one loop, without the delay
        internal float Total => mLoops < 0 ? float.PositiveInfinity : mDelay + Length * mLoops;
        internal virtual void Startup() { }
        internal abstract void Render(float time, float prevTime, bool fire);

        // Puts the tween at `position`; `fire` runs callbacks passed on the way.
        internal void GoTo(float position, bool fire)
        {
            float prev = mPosition;
            mPosition = position;
            if (!mStarted && position >= mDelay)
            {
                mStarted = true;
                Startup();
                if (fire) Fire(mOnStart);
            }
            if (!mStarted) return;
            Render(position - mDelay, prev - mDelay, fire);
            if (fire) Fire(mOnUpdate);
            if (fire && prev < Total && position >= Total) Fire(mOnComplete);
        }

        // Safe mode: an exception in a callback is logged as a warning and the tween (or sequence) plays on.
        internal static void Fire(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { Debug.LogWarning("DOTween callback: " + e); }
        }

        internal void Advance(float deltaTime)
        {
            GoTo(Math.Max(mPosition, 0f) + deltaTime, true);
            if (mPosition >= Total) mActive = false;
        }

        public void Kill(bool complete = false)
        {
            if (complete) Complete();
            mActive = false;
        }

        // Sends the tween to its end and fires its OnComplete (a sequence's inner callbacks only withCallbacks); no effect on endless loops.
        public void Complete(bool withCallbacks = false)
        {
            if (!mActive || mLoops < 0) return;
            GoTo(Total, withCallbacks);
            mActive = false;
            if (!withCallbacks) Fire(mOnComplete);
        }

        public void Goto(float to, bool andPlay = false)
        {
            GoTo(to, false);
            mPosition = MathF.BitDecrement(to); // what stands exactly at `to` (a callback) still runs when play goes on
            mPaused = !andPlay;
        }
    }

    public class Tweener : Tween
    {
        internal float mDuration;
        internal Func<Action<float>> mStartup; // reads the start value, returns the setter for a 0..1 fraction
        private Action<float> mSetter;

        internal override float Length => mDuration;
        internal override void Startup() => mSetter = mStartup();

        internal override void Render(float time, float prevTime, bool fire)
        {
            float f;
            if (mDuration <= 0f) f = 1f;
            else if (mLoops >= 0 && time >= mDuration * mLoops) f = mLoopType == LoopType.Yoyo && mLoops % 2 == 0 ? 0f : 1f;
            else
            {
                int loop = (int)(time / mDuration);
                f = time / mDuration - loop;
                if (mLoopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            }
            mSetter(f);
        }
    }

    public class Sequence : Tween
    {
        private class Item { public float Start; public Tween Tween; public TweenCallback Callback; }
        private readonly List<Item> mItems = new List<Item>();
        private float mDuration, mLastStart;

        internal override float Length => mDuration;

        internal override void Render(float time, float prevTime, bool fire)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                var it = mItems[i];
                if (it.Tween == null)
                {
                    if (fire && it.Start > prevTime && it.Start <= time) Fire(it.Callback);
                }
                else if (it.Start <= time && prevTime < it.Start + it.Tween.Total
                         && !(it.Tween.mTarget is UnityEngine.Object o && o == null))
                    it.Tween.GoTo(time - it.Start, fire);
            }
        }

        private Sequence Insert(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null) tween.mNested = true;
            mItems.Add(new Item { Start = at, Tween = tween, Callback = callback });
            mLastStart = at;
            mDuration = Math.Max(mDuration, at + (tween?.Total ?? 0f));
            return this;
        }

        public Sequence Append(Tween t) => Insert(mDuration, t, null);
        public Sequence Join(Tween t) => Insert(mLastStart, t, null);
        public Sequence AppendCallback(TweenCallback callback) => Insert(mDuration, null, callback);

        public Sequence AppendInterval(float interval)
        {
            mDuration += interval;
            return this;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> sTweens = new List<Tween>();
        private static Runner sRunner;

        // Ticks every playing tween once a frame from a hidden object (made again after an engine reset, which drops old tweens).
        private class Runner : MonoBehaviour
        {
            void Update() => Tick(Time.deltaTime);
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (sRunner == null)
            {
                sTweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                sRunner = go.AddComponent<Runner>();
            }
            sTweens.Add(tween);
            return tween;
        }

        private static void Tick(float deltaTime)
        {
            foreach (var t in sTweens.ToArray())
            {
                if (!t.mActive || t.mNested || t.mPaused) continue;
                if (t.mTarget is UnityEngine.Object o && o == null) { t.mActive = false; continue; }
                try { t.Advance(deltaTime); }
                catch (Exception e) { t.mActive = false; Debug.LogException(e); }
            }
            sTweens.RemoveAll(t => !t.mActive || t.mNested);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in sTweens.ToArray())
                if (t.mActive && !t.mNested && t.mTarget == target) { t.Kill(complete); n++; }
            return n;
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float, float, FloatOptions>
            {
                mDuration = duration,
                mStartup = () => { float s = getter(); return f => setter(s + (endValue - s) * f); }
            });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.mLoops = loops; t.mLoopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.mDelay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.mOnStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.mOnUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.mOnComplete = action; return t; }
    }
}
