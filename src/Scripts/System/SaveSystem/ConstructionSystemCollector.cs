/*
 * Carries the construction data of a ConstructionSystem in and out of a save. Collect rebuilds
 * mConstructionDataList from the system's mConstructionDatas. Apply clears the system's collection
 * and fills it from that list. Only references move, so both sides point at the same
 * ConstructionData objects.
 */
using System;
using System.Collections.Generic;

namespace Torvibex
{
    [Serializable]
    public class ConstructionSystemCollector : CollectorBase
    {
        [System.NonSerialized]
        private ConstructionSystem mConstructionSystem;

        /// <summary>
        /// The serialized payload; it stays empty until Collect or CopyFrom fills it.
        /// </summary>
        public List<ConstructionData> mConstructionDataList= new List<ConstructionData>();

        public ConstructionSystemCollector(ConstructionSystem constructionSystem)
        {
            mConstructionSystem = constructionSystem;
        }

        public override void Collect()
        {
            mConstructionDataList.Clear();
            foreach (var constructionData in mConstructionSystem.mConstructionDatas)
            {
                mConstructionDataList.Add(constructionData);
            }
        }

        public override void Apply()
        {
            // Clearing before adding makes Apply a full replacement, not a merge.
            mConstructionSystem.mConstructionDatas.Clear();
            foreach (var constructionData in mConstructionDataList)
            {
                mConstructionSystem.mConstructionDatas.Add(constructionData);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            if (source is ConstructionSystemCollector typedSource)
            {
                // Shares the source's list instead of copying its items, and does nothing when the
                // source is another collector type.
                mConstructionDataList = typedSource.mConstructionDataList;
            }
        }
    }
}
