/*
 * Saves the keyed production data of a CraftSystem as two parallel lists, one of string keys and
 * one of ProductionData values. Collect walks the system's key-value pairs and appends the key and
 * value at the same index. Apply clears the system and re-adds each pair by index.
 */
using System;
using System.Collections.Generic;

namespace Torvibex
{
    [Serializable]
    public class CraftSystemCollector : CollectorBase
    {
        [System.NonSerialized]
        private CraftSystem mCraftSystem;

        /// <summary>
        /// Index i of this list pairs with index i of mProductionDatas_Value; the two lists must
        /// stay the same length.
        /// </summary>
        public List<string> mProductionDatas_key = new List<string>();
        public List<ProductionData> mProductionDatas_Value = new List<ProductionData>();

        public CraftSystemCollector(CraftSystem craftSystem)
        {
            mCraftSystem = craftSystem;
        }

        public override void Collect()
        {
            mProductionDatas_key.Clear();
            mProductionDatas_Value.Clear();
            foreach (var item in mCraftSystem.mProductionDatas)
            {
                mProductionDatas_key.Add(item.Key);
                mProductionDatas_Value.Add(item.Value);
            }
        }

        public override void Apply()
        {
            mCraftSystem.mProductionDatas.Clear();
            for (int i = 0; i < mProductionDatas_key.Count; i++)
            {
                // If the value list is shorter than the key list, the indexer throws
                // ArgumentOutOfRangeException. Extra values beyond the key count are ignored.
                mCraftSystem.mProductionDatas.Add(mProductionDatas_key[i],mProductionDatas_Value[i]);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            if (source is CraftSystemCollector typedSource)
            {
                // Both lists are taken by reference together, which keeps their pairing intact.
                mProductionDatas_key = typedSource.mProductionDatas_key;
                mProductionDatas_Value = typedSource.mProductionDatas_Value;
            }
        }
    }
}
