/*
 * Copies the mining system's mMiningDataDic into parallel key and value lists for saving, and
 * rebuilds the dictionary from those lists. Collect clears both lists and then appends each pair
 * in enumeration order. Apply clears the dictionary and adds each key with the value at the same
 * index. CopyFrom adopts another mining collector's lists by reference.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class MiningSystemCollector : CollectorBase
    {
        [NonSerialized]
        MiningSystem mMiningSystem;
        public List<string> mMiningDataDic_key = new List<string>();
        public List<MiningData> mMiningDataDic_Value = new List<MiningData>();

        public MiningSystemCollector (MiningSystem miningSystem)
        {
            mMiningSystem = miningSystem;
        }

        public override void Collect()
        {
            mMiningDataDic_key.Clear();
            mMiningDataDic_Value.Clear();
            foreach (var item in mMiningSystem.mMiningDataDic)
            {
                mMiningDataDic_key.Add(item.Key);
                mMiningDataDic_Value.Add(item.Value);
            }
        }

        public override void Apply()
        {
            mMiningSystem.mMiningDataDic.Clear();
            for (int i = 0; i < mMiningDataDic_key.Count; i++)
            {
                // The value list must be at least as long as the key list. A repeated key makes
                // Add throw after the dictionary has already been cleared.
                mMiningSystem.mMiningDataDic.Add(mMiningDataDic_key[i],mMiningDataDic_Value[i]);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            var target = source as MiningSystemCollector;
            if(target != null)
            {
                mMiningDataDic_key = target.mMiningDataDic_key;
                mMiningDataDic_Value = target.mMiningDataDic_Value;
            }
        }
    }
}
