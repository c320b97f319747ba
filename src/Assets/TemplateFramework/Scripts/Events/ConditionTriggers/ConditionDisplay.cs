/*
 * Shows and hides configured GameObjects once a GameCondition is met. The check runs at Start,
 * every frame, every CheckInterval seconds or only on request, depending on the mode. It can also
 * run on global quest, game-state and time-range events, which pass gradation=true so NPCs fade in
 * or out. A met check sets mHasTriggered, and with TriggerOnce set that flag blocks later checks
 * until ResetTrigger clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using QFramework;

namespace Torvibex
{
    /// <summary>
    /// 条件触发器
    /// </summary>
    public class ConditionDisplay : MonoBehaviour
    {
        [Header("触发条件")]
        public GameCondition Condition;
        [Header("触发设置")]
        public TriggerMode ConditionTriggerMode = TriggerMode.Start;
        public bool TriggerOnce = true;
        /// <summary>
        /// Seconds of Time.time between checks; it is read only in Periodic mode.
        /// </summary>
        public float CheckInterval = 1f;
        [Header("开启其他监听")]
        public bool QuestUpdateEvent;
        public bool GameStateChangedEvent_Bool;
        public bool TimeRangeChangeEvent;
        [Header("显示/隐藏物体列表")]
        public List<GameObject> ShowGos;
        public List<GameObject> HideGos;
        
        // 状态
        private bool mHasTriggered = false;
        /// <summary>
        /// Starting at 0 means the first Periodic check comes on the first frame where Time.time
        /// reaches CheckInterval, for example at about 1 second with the default.
        /// </summary>
        private float mLastCheckTime = 0f;

        public enum TriggerMode
        {
            Start,
            Update,
            Periodic,
            /// <summary>
            /// In Manual mode neither Start nor Update checks, so only ManualCheck, direct calls or
            /// the enabled events run the check.
            /// </summary>
            Manual,
        }

        private void Start()
        {
            if (ConditionTriggerMode == TriggerMode.Start)
            {
                CheckCondition();
            }
            
            // These subscriptions are made whatever the trigger mode, and each one is removed when
            // this GameObject is destroyed.
            if (QuestUpdateEvent)
                TypeEventSystem.Global.Register<QuestUpdateEvent>((evevtData) =>
                {
                    CheckCondition(true);
                }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            if (GameStateChangedEvent_Bool)
                TypeEventSystem.Global.Register<GameStateChangedEvent>((evevtData) =>
                {
                    CheckCondition(true);
                }).UnRegisterWhenGameObjectDestroyed(gameObject);
            
            if (TimeRangeChangeEvent)
            {
                TypeEventSystem.Global.Register<TimeRangeChangeEvent>((evevtData) =>
                {
                    CheckCondition(true);
                }).UnRegisterWhenGameObjectDestroyed(gameObject);
            }
        }

        private void Update()
        {
            if (ConditionTriggerMode == TriggerMode.Update)
            {
                CheckCondition();
            }
            else if (ConditionTriggerMode == TriggerMode.Periodic)
            {
                if (Time.time - mLastCheckTime >= CheckInterval)
                {
                    CheckCondition();
                    mLastCheckTime = Time.time;
                }
            }
        }

        /// <summary>
        /// 检查条件并触发
        /// </summary>
        public void CheckCondition(bool gradation = false)
        {
            // After a met check with TriggerOnce set, every later call returns here, including
            // calls from events.
            if (TriggerOnce && mHasTriggered) return;

            // A missing Condition counts as not met.
            bool isMet = Condition != null && Condition.IsMet();

            if (isMet)
            {
                mHasTriggered = true;
            }

            // When the condition is not met, neither list changes, and objects shown or hidden
            // earlier are not reverted.
            foreach (var item in ShowGos)
            {
                if (isMet && !item.activeSelf)
                {
                    // The non-short-circuit & still runs TryGetComponent when gradation is false;
                    // only when both are true does the NPC on the object fade in, and the object
                    // is not activated here.
                    if (item.TryGetComponent<NPC>(out var npc) & gradation)
                    {
                        // The coroutine runs on this component, so it stops if this component's
                        // GameObject is deactivated or destroyed.
                        StartCoroutine(npc.FadeIn());
                        continue;
                    }
                    // The true argument includes inactive children; with gradation, the fade of
                    // the found NPC replaces SetActive.
                    if (item.GetComponentInChildren<NPC>(true) != null & gradation)
                    {
                        StartCoroutine(item.GetComponentInChildren<NPC>(true).FadeIn());
                    }
                    else  item.SetActive(true);
                }
            }
            // Mirrors the show loop: active objects are faded out when an NPC is present and
            // gradation is set, and are deactivated otherwise.
            foreach (var item in HideGos)
            {
                if (isMet && item.activeSelf)
                {
                    if (item.TryGetComponent<NPC>(out var npc) & gradation)
                    {
                        StartCoroutine(npc.FadeOut());
                        continue;
                    }
                    if (item.GetComponentInChildren<NPC>(true) != null & gradation)
                    {
                        StartCoroutine(item.GetComponentInChildren<NPC>(true).FadeOut());
                    }
                    else item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 手动触发条件检查
        /// 可以从外部调用
        /// </summary>
        [ContextMenu("手动检查条件")]
        public void ManualCheck()
        {
            CheckCondition();
        }

        /// <summary>
        /// 重置触发状态
        /// 允许条件再次触发
        /// </summary>
        public void ResetTrigger()
        {
            mHasTriggered = false;
        }
    }
}
