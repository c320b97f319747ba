// Stand-in for UnityEngine (Coroutine and yield instructions): run by Engine.Step on the frame clock, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal float mWaitUntil;
        internal int mFrame;
        internal bool mDone;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting => !mPredicate();
    }

    // Finished by whoever started the work (scene loading, resource loading) through Complete().
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> mCompleted;
        /// <summary>
        /// Unlike Unity's AsyncOperation, this one has no progress, priority or
        /// allowSceneActivation, and isDone turns true only when Complete runs.
        /// </summary>
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else mCompleted += value; }
            remove => mCompleted -= value;
        }
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var c = mCompleted; mCompleted = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
