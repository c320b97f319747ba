/*
 * Switches a set of GameObjects on or off by time of day. The state is applied once at Start from
 * DateSystem, then again on each TimeRangeChangeEvent until this object is destroyed.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class SceneLight : MonoBehaviour
    {
        public TimeRange TimeRange;
        public List<GameObject> GameObjects;
        public bool AsyncOpen;

        private bool mLightOn;

        private void Start()
        {
            SetLight(Game.Interface.GetSystem<DateSystem>().TimeRange);
            TypeEventSystem.Global.Register<TimeRangeChangeEvent>((eventData) =>
            {
                SetLight(eventData.CurTimeRange);
            }).UnRegisterWhenGameObjectDestroyed(gameObject);
        }

        public void SetLight(TimeRange timeRange)
        {
            // The lights are on when every flag of the current range is contained in the
            // configured TimeRange flags.
            var lightOn = ((TimeRange)TimeRange).HasFlag(timeRange);
            // mLightOn starts false, so if the first range keeps the lights off, nothing is
            // touched and objects keep their scene state.
            if (mLightOn == lightOn)
            {
                return;
            }

            mLightOn = lightOn;

            if (AsyncOpen)
            {
                foreach (GameObject obj in GameObjects)
                {
                    // Each object switches after its own random 0–0.24s delay, which staggers the
                    // change. The closure reads mLightOn when the delay fires, so a newer state
                    // wins.
                    ActionKit.Delay(UnityEngine.Random.Range(0, 0.24f), () =>
                    {
                        obj.SetActive(mLightOn);
                    }).StartGlobal();
                }
            }
            else
            {
                foreach (GameObject obj in GameObjects)
                {
                    obj.SetActive(mLightOn);
                }
            }
        }
    }
}
