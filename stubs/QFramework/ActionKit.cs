// Stand-in for QFramework ActionKit: delays, frame delays and coroutines run as engine coroutines on the frame loop.
using System;
using System.Collections;
using UnityEngine;

namespace QFramework
{
    /// <summary>An action not yet started: Start(behaviour) ties it to that behaviour, StartGlobal() to ActionKit's own object.</summary>
    public interface IAction
    {
        IEnumerator Run();
    }

    internal class RoutineAction : IAction
    {
        private readonly Func<IEnumerator> mRoutine;
        public RoutineAction(Func<IEnumerator> routine) => mRoutine = routine;
        public IEnumerator Run() => mRoutine();
    }

    public static class ActionKit
    {
        private static ActionKitRunner mRunner;
        private static readonly EasyEvent mOnUpdate = new EasyEvent();

        /// <summary>Fired every frame by ActionKit's hidden object.</summary>
        public static EasyEvent OnUpdate
        {
            get
            {
                Runner();
                return mOnUpdate;
            }
        }

        public static IAction Delay(float seconds, Action callback) => new RoutineAction(() => DelayRoutine(seconds, callback));
        public static IAction DelayFrame(int frames, Action callback) => new RoutineAction(() => DelayFrameRoutine(frames, callback));
        public static IAction Coroutine(Func<IEnumerator> coroutine) => new RoutineAction(coroutine);

        private static IEnumerator DelayRoutine(float seconds, Action callback)
        {
            yield return new WaitForSeconds(seconds);
            callback?.Invoke();
        }

        private static IEnumerator DelayFrameRoutine(int frames, Action callback)
        {
            for (var i = 0; i < frames; i++) yield return null;
            callback?.Invoke();
        }

        /// <summary>The hidden DontDestroyOnLoad object; made again (with OnUpdate emptied) after Engine.Reset destroyed it.</summary>
        internal static ActionKitRunner Runner()
        {
            if (mRunner == null)
            {
                mOnUpdate.Clear();
                var go = new GameObject("ActionKit");
                UnityEngine.Object.DontDestroyOnLoad(go);
                mRunner = go.AddComponent<ActionKitRunner>();
            }
            return mRunner;
        }

        public static void Start(this IAction self, MonoBehaviour behaviour) => behaviour.StartCoroutine(self.Run());
        public static void StartGlobal(this IAction self) => Runner().StartCoroutine(self.Run());
    }

    internal class ActionKitRunner : MonoBehaviour
    {
        private void Update() => ActionKit.OnUpdate.Trigger();
    }
}
