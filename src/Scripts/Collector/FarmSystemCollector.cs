/*
 * Copies the player model's farm dictionary into two parallel lists that can be serialized, and
 * writes them back. Collect flattens FarmDatas so that keys and values sit at matching indexes.
 * Apply clears FarmDatas and rebuilds it from those lists. CopyFrom takes over another farm
 * collector's lists by reference, so a later Apply writes that collector's data.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class FarmSystemCollector : CollectorBase
    {
        [NonSerialized]
        PlayerModel mPlayerModel;
        public List<string> mFarmDatas_key = new List<string>();
        public List<FarmData> mFarmDatass_Value = new List<FarmData>();

        public FarmSystemCollector(PlayerModel playerModel)
        {
            mPlayerModel = playerModel;
        }

        public override void Collect()
        {
            mFarmDatas_key.Clear();
            mFarmDatass_Value.Clear();
            foreach (var item in mPlayerModel.FarmDatas)
            {
                mFarmDatas_key.Add(item.Key);
                mFarmDatass_Value.Add(item.Value);
            }
        }

        public override void Apply()
        {
            mPlayerModel.FarmDatas.Clear();
            for (int i = 0; i < mFarmDatas_key.Count; i++)
            {
                // Dictionary.Add throws if the same key appears twice in the key list, so the key
                // list must hold distinct keys.
                mPlayerModel.FarmDatas.Add(mFarmDatas_key[i],mFarmDatass_Value[i]);
            }
        }

        public override void CopyFrom(CollectorBase source)
        {
            var target = source as FarmSystemCollector;
            if(target != null)
            {
                mFarmDatas_key = target.mFarmDatas_key;
                mFarmDatass_Value = target.mFarmDatass_Value;
            }
        }
    }
}
