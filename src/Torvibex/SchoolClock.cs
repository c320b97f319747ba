/*
 * Drives analogue clock hands from DateSystem.DayTime, which is read as seconds of the day. The
 * hands are refreshed every 30th frame. The hour hand's length also varies with its angle.
 */
using QFramework;
using System;
using UnityEngine;

namespace Torvibex
{
    public class SchoolClock : MonoBehaviour
    {
        public Transform hourHand;    // 时针
        public Transform minuteHand;  // 分针
        public Transform secondHand;  // 秒针

        private DateSystem mDateSystem;

        void Start()
        {
            mDateSystem = Game.Interface.GetSystem<DateSystem>();
        }

        // 更新时钟数据
        void Update()
        {
            if(Time.frameCount % 30 == 0)
            {
                // Between refreshes the hands stay still, so the second hand jumps rather than
                // ticking smoothly.
                InitClockRotate(TimeSpan.FromSeconds(mDateSystem.DayTime));
            }
        }

        public float maxLength = 1.0f;
        public float minLength = 0.75f;

        public void InitClockRotate(TimeSpan timeSpan)
        {
            // 获取时、分、秒的值
            float hour = timeSpan.Hours % 12 + timeSpan.Minutes / 60f; // 时针旋转的小时数 (12小时制)
            float minute = timeSpan.Minutes + timeSpan.Seconds / 60f; // 分针旋转的分钟数
            float second = timeSpan.Seconds; // 秒针旋转的秒数

            // 计算每个指针的角度
            float hourAngle = hour * (360 / 12); // 每小时30度（360度 / 12小时）
            float minuteAngle = minute * 6f; // 每分钟6度（360度 / 60分钟）
            float secondAngle = second * 6f; // 每秒6度（360度 / 60秒）

            // 更新时针、分针、秒针的旋转
            if (hourHand != null)
            {
                // The angles are negated because a positive z rotation turns counter-clockwise,
                // while clock hands turn clockwise.
                hourHand.localEulerAngles = new Vector3(0, 0, -hourAngle);
            }
            if (minuteHand != null)
            {
                minuteHand.localEulerAngles = new Vector3(0, 0, -minuteAngle);
            }
            if (secondHand != null)
            {
                secondHand.localEulerAngles = new Vector3(0, 0, -secondAngle);
            }
            AdjustHourHandLength(-hourAngle);
        }

        private void AdjustHourHandLength(float angle)
        {
            if (hourHand == null) { return; }
            // 将角度映射为 0 ~ 360 的范围
            angle = (angle % 360 + 360) % 360;

            // 计算 Y 缩放比例，只在特定角度时使时针变长
            float yScaleFactor = Mathf.Abs(Mathf.Sin(angle * Mathf.Deg2Rad));
            float yScale = Mathf.Lerp(minLength, maxLength, yScaleFactor);

            // 仅改变 Y 轴的缩放，确保 X 和 Z 不变
            Vector3 newScale = hourHand.localScale;
            newScale.y = yScale;
            hourHand.localScale = newScale;
        }

    }
}
