/*
 * Saves the decoration list held by a PlayerModel rather than by a system object. Collect refills
 * mDecorationDatas from the model. Apply clears the model's list and refills it from the saved
 * one. Entries are shared references in both directions.
 */
using System;
using System.Collections.Generic;

namespace Torvibex
{
    [Serializable]
    public class DecorationSystemCollector : CollectorBase
    {
        /// <summary>
        /// Excluded from saved data; the constructor is the only place that assigns it here.
        /// </summary>
        [System.NonSerialized]
        private PlayerModel mPlayerModel;
        public List<DecorationData> mDecorationDatas = new List<DecorationData>();

        public DecorationSystemCollector(PlayerModel playerModel)
        {
            mPlayerModel = playerModel;
        }

        public override void Collect()
        {
            mDecorationDatas.Clear();
            foreach (var decorationData in mPlayerModel.mDecorationDatas)
            {
                mDecorationDatas.Add(decorationData);
            }
        }

        public override void Apply()
        {
            // Replaces the model's decorations outright, so an empty saved list removes them all.
            mPlayerModel.mDecorationDatas.Clear();
            foreach (var decorationData in mDecorationDatas)
            {
                mPlayerModel.mDecorationDatas.Add(decorationData);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            if (source is DecorationSystemCollector typedSource)
            {
                // After this call both collectors hold one list object, and Collect on either
                // clears it for both.
                mDecorationDatas = typedSource.mDecorationDatas;
            }
        }
    }
}
