/*
 * Starts plot sequences during in-game time ranges. ActivityPlan holds each entry's settings plus
 * its runtime WaitTime. The schedule stores the current range from TimeRangeChangeEvent and checks
 * non-loop activities on each change, while Update checks loop activities every frame. Both paths
 * share CheckActivityConditions, which blocks while paused, outside TriggerTime, or while the
 * sequence runs. It also adds deltaTime to WaitTime until Interval is reached. Pausing follows
 * TimeSwitchChangeEvent.
 */
using QFramework;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Torvibex
{
    [Serializable]
    public class ActivityPlan
    {
        public TimeRange                    TriggerTime;         // 触发活动需要的时间
        public PlotSequence                 PlotSequence;        // 执行的剧情
        public bool                         Loop = false;        // 是否按循环进行
        public float                        Interval = 0;        // 每次活动间隔的时间 0为立即触发
        /// <summary>
        /// Runtime-only counter that the serializer skips. It restarts at 0 after each trigger and
        /// while its sequence is running.
        /// </summary>
        [NonSerialized] public float        WaitTime;            // 等待到下一次触发的时间
    }

    public class ActivityPlanSchedule : MonoBehaviour
    {
        public List<ActivityPlan> activities = new List<ActivityPlan>();
        /// <summary>
        /// Written only by TimeRangeChangeEvent, and read by every condition check.
        /// </summary>
        private TimeRange         mCurrentTimeRange;
        private bool              mIsPause;


        private void Start()
        {
            // 监听事件
            TypeEventSystem.Global.Register<TimeRangeChangeEvent>(eventData =>
            {
                mCurrentTimeRange = eventData.CurTimeRange;
                CheckActivities(eventData.CurTimeRange);
            }).UnRegisterWhenGameObjectDestroyed(this);
            
            TypeEventSystem.Global.Register<TimeSwitchChangeEvent>(eventData =>
            {
                // Switching time off pauses both the loop and non-loop checks.
                mIsPause = !eventData.On;
            }).UnRegisterWhenGameObjectDestroyed(this);
        }

        private void Update()
        {
            CheckLoopActivities();
        }

        private void CheckActivities(TimeRange currentTimeRange)
        {
            // Non-loop activities are only checked when the range changes. Their WaitTime
            // therefore grows by one frame's deltaTime per change, so an Interval above 0 needs
            // several changes.
            foreach (var activity in activities)
                if (!activity.Loop && CheckActivityConditions(activity))
                    TriggerActivity(activity);
        }

        private void CheckLoopActivities()
        {
            // Checked every frame, so a loop activity with Interval 0 starts again on the first
            // frame after its sequence stops running.
            foreach (var activity in activities)
                if (activity.Loop && CheckActivityConditions(activity))
                    TriggerActivity(activity);
        }

        private bool CheckActivityConditions(ActivityPlan activity)
        {
            // 游戏子弹屏幕暂停时，定时活动也暂停
            if(mIsPause)
            {
                return false;
            }    
            
            // 检查时间段
            if (!activity.TriggerTime.HasFlag(mCurrentTimeRange))
                return false;

            // 如果已经在运行中则重置等待时间
            if (activity.PlotSequence.CoroutineRunning == PlotSequence.PlotSequenceCoroutineState.Running)
            {
                // Restarting the wait while running makes Interval count from when the sequence is
                // seen finished. Example: Interval 5 means 5 unpaused, in-range seconds after it
                // ends.
                activity.WaitTime = 0;
                return false;
            }
            
            // 检查等待时间
            activity.WaitTime += Time.deltaTime;
            if (activity.WaitTime < activity.Interval) return false;
            
            
            return true;
        }

        /// <summary>
        /// The timer is cleared before TriggerSequence, so the next wait starts from this trigger.
        /// </summary>
        private void TriggerActivity(ActivityPlan activity)
        {
            // 重置计时器
            activity.WaitTime = 0;

            // 执行剧情
            activity.PlotSequence.TriggerSequence();
        }
    }
    
   
    [Serializable]
    public class PlotSequenceConfig
    {
        public string         NodeName;            //节点名称
        public PlotSequence   PlotSequence;       //剧情脚本
        public bool           Loop;                //此剧情是否重复进行
    }
}
