// Stand-in for QFramework (FSM): plain working state machine, written from the game's calls.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public class FSM<T>
    {
        private readonly Dictionary<T, CustomState> mStates = new Dictionary<T, CustomState>();
        private CustomState mCurrentState;
        private Action<T, T> mOnStateChanged;

        public T CurrentStateId { get; private set; }
        public T PreviousStateId { get; private set; }

        public CustomState State(T id)
        {
            if (!mStates.TryGetValue(id, out var state)) mStates[id] = state = new CustomState();
            return state;
        }

        public void OnStateChanged(Action<T, T> onStateChanged) => mOnStateChanged += onStateChanged;

        public void StartState(T id)
        {
            if (!mStates.TryGetValue(id, out var state)) return;
            PreviousStateId = id;
            CurrentStateId = id;
            mCurrentState = state;
            state.Enter();
        }

        /// <summary>As QFramework: ignored before StartState, for the current state, or when the target's condition fails.</summary>
        public void ChangeState(T id)
        {
            if (mCurrentState == null || EqualityComparer<T>.Default.Equals(id, CurrentStateId)) return;
            if (!mStates.TryGetValue(id, out var state) || !state.Condition()) return;
            mCurrentState.Exit();
            PreviousStateId = CurrentStateId;
            CurrentStateId = id;
            mCurrentState = state;
            mOnStateChanged?.Invoke(PreviousStateId, id);
            state.Enter();
        }

        /// <summary>
        /// This FSM has only Update and LateUpdate. QFramework's FSM also offers FixedUpdate, OnGUI
        /// and Clear, and counts the frames and seconds spent in the current state.
        /// </summary>
        public void Update() => mCurrentState?.Update();
        public void LateUpdate() => mCurrentState?.LateUpdate();

        public class CustomState
        {
            private Func<bool> mCondition;
            private Action mEnter, mUpdate, mLateUpdate, mExit;

            public CustomState OnCondition(Func<bool> condition) { mCondition = condition; return this; }
            public CustomState OnEnter(Action onEnter) { mEnter = onEnter; return this; }
            public CustomState OnUpdate(Action onUpdate) { mUpdate = onUpdate; return this; }
            public CustomState OnLateUpdate(Action onLateUpdate) { mLateUpdate = onLateUpdate; return this; }
            public CustomState OnExit(Action onExit) { mExit = onExit; return this; }

            internal bool Condition() => mCondition == null || mCondition();
            internal void Enter() => mEnter?.Invoke();
            internal void Update() => mUpdate?.Invoke();
            internal void LateUpdate() => mLateUpdate?.Invoke();
            internal void Exit() => mExit?.Invoke();
        }
    }
}
