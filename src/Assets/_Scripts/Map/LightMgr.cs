/*
 * Drives a global 2D light from the game clock. Each frame it reads the day time in seconds and
 * the current time range from DateSystem, then picks the first setting whose range flags include
 * that range. It writes either that setting's end color and intensity, or a one-hour blend from
 * its start values to its end values. Start runs the same path once, so the light is correct
 * before the first Update.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace Torvibex
{
    /// <summary>
    /// One lighting entry. TargetTimeRange is tested as flags, so one entry can cover several
    /// ranges. StartTime is in whole hours and is used only when GradualChange is set.
    /// </summary>
    [Serializable]
    public class LightSettingData
    {
        public TimeRange TargetTimeRange;

        public bool GradualChange;
        public int StartTime;
        public Color StartColor;
        public float StartIntensity;
        public Color EndColor;
        public float EndIntensity;
    }

    /// <summary>
    /// 管理场景中的环境光，用于控制昼夜循环中的光影变化。
    /// 支持按 TimeRange 平滑过渡颜色、亮度、变化。
    /// </summary>
    public class LightMgr : ViewController,IController
    {
        /// <summary>
        /// 场景中的环境光配置列表（包括昼、夜、过渡光）
        /// </summary>
        public List<LightSettingData> SceneLightSettingDatas;

        /// <summary>
        /// Cached in AmbientLightInit; UpdateAmbientLight depends on Start having run first.
        /// </summary>
        private DateSystem mDateSystem;

        /// <summary>
        /// 引用的 2D 环境光（全局光）
        /// </summary>
        public Light2D AmbientLight;

        void Start()
        {
            AmbientLightInit();
        }

        void Update()
        {
            UpdateAmbientLight();
        }

        /// <summary>
        /// 初始化环境光设置，根据当前时间设置初始状态
        /// </summary>
        public void AmbientLightInit()
        {
            mDateSystem = Game.Interface.GetSystem<DateSystem>();
            
            TimeSpan curTime = TimeSpan.FromSeconds(mDateSystem.DayTime);
            
            var targetTimeRange = mDateSystem.TimeRange;

            // 计算当前时间段下的光照设置
            CalculateLightSettings(curTime, targetTimeRange, out var newColor, out var newIntensity);

            // 应用设置到环境光
            ApplyLightSettings(newColor, newIntensity);
        }

        /// <summary>
        /// 根据当前时间计算光照参数（颜色、亮度）
        /// </summary>
        /// <param name="curTime">当前时间</param>
        /// <param name="targetTimeRange">目标时间段</param>
        /// <param name="newColor">输出：计算后的颜色</param>
        /// <param name="newIntensity">输出：计算后的亮度</param>
        private void CalculateLightSettings(TimeSpan curTime, TimeRange targetTimeRange, out Color newColor, out float newIntensity)
        {
            // The defaults are the light's current values, so when no setting matches the range
            // the light is left unchanged.
            newColor = AmbientLight.color;

            newIntensity = AmbientLight.intensity;
            
            // Picks the first entry whose flags include the current range, so list order decides
            // when several entries match.
            var targetSettingIndex = SceneLightSettingDatas.FindIndex(d => d.TargetTimeRange.HasFlag(targetTimeRange));

            if (targetSettingIndex != -1)
            {
                if (SceneLightSettingDatas[targetSettingIndex].GradualChange)
                {
                    CalculateTransition(curTime, TimeSpan.FromHours(SceneLightSettingDatas[targetSettingIndex].StartTime), SceneLightSettingDatas[targetSettingIndex].StartColor, SceneLightSettingDatas[targetSettingIndex].StartIntensity,
                        SceneLightSettingDatas[targetSettingIndex].EndColor, SceneLightSettingDatas[targetSettingIndex].EndIntensity,
                        out newColor, out newIntensity);
                }
                else
                {
                    // Without gradual change, the end values apply for the whole range.
                    newColor = SceneLightSettingDatas[targetSettingIndex].EndColor;
                    newIntensity = SceneLightSettingDatas[targetSettingIndex].EndIntensity;
                }
            }
        }

        private void CalculateTransition(TimeSpan curTime, TimeSpan startTime, Color startColor, float startIntensity, Color endColor, float endIntensity, out Color resultColor, out float resultIntensity)
        {
            // 计算过渡比例（当前时间与起始时间之间差距 / 60 分钟 = 0~1）
            float t = Mathf.Clamp01((float)(curTime - startTime).TotalMinutes / 60f);

            // 颜色插值（过渡）
            resultColor = Color.Lerp(startColor, endColor, t);

            // 亮度插值（过渡）
            resultIntensity = Mathf.Lerp(startIntensity, endIntensity, t);
        }

        /// <summary>
        /// 应用光照设置到引用环境光
        /// </summary>
        /// <param name="newColor">应用颜色</param>
        /// <param name="newIntensity">应用亮度</param>
        private void ApplyLightSettings(Color newColor, float newIntensity)
        {
            if (AmbientLight != null)
            {
                AmbientLight.color = newColor;
                AmbientLight.intensity = newIntensity;
            }
            else
            {
                Debug.LogWarning("AmbientLight未设置！");
            }
        }

        /// <summary>
        /// 每帧更新环境光设置（根据当前时间段驱动光照）
        /// </summary>
        public void UpdateAmbientLight()
        {
            TimeSpan curTime = TimeSpan.FromSeconds(mDateSystem.DayTime);
            
            var targetTimeRange = mDateSystem.TimeRange;

            // 计算最新光照参数
            CalculateLightSettings(curTime, targetTimeRange, out var newColor, out var newIntensity);

            // 应用设置
            ApplyLightSettings(newColor, newIntensity);
        }

        IArchitecture IBelongToArchitecture.GetArchitecture()
        {
            return Game.Interface;
        }
    }
}
