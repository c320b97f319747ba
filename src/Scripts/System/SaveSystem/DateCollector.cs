/*
 * Saves and restores the two clock values of a DateSystem, DayTime and GameTime, as plain floats.
 */
using System;

namespace Torvibex
{
    [Serializable]
    public class DateCollector : CollectorBase
    {
        [System.NonSerialized]
        private DateSystem mDateSystem;

        public float DayTime;

        public float GameTime;

        public DateCollector(DateSystem dateSystem)
        {
            mDateSystem = dateSystem;
        }

        public override void Collect()
        {
            DayTime = mDateSystem.DayTime;
            GameTime = mDateSystem.GameTime;
        }

        public override void Apply()
        {
            mDateSystem.DayTime = DayTime;
            mDateSystem.GameTime = GameTime;
        }

        public override void CopyFrom(CollectorBase source)
        {
            // Copies the float values, so unlike the list-based collectors, this leaves the two
            // collectors independent.
            if (source is DateCollector typedSource)
            {
                DayTime = typedSource.DayTime;
                GameTime = typedSource.GameTime;
            }
        }
    }
}
