/*
 * Saves and restores the player's container list and the inventory dictionary, whose values are
 * lists of items. Collect copies the container entries and flattens InventoryItemDataDic into a
 * key list plus a list of per-key item lists. Apply clears both model collections and refills
 * them. The inner item lists are built fresh in both directions, so the model and the collector
 * never hold the same list object, although the entries are added unchanged.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class InventorySystemCollector : CollectorBase
    {
        [NonSerialized]
        PlayerModel mPlayerModel;
        public List<ContainerData> mContainerDataList = new List<ContainerData>();
        public List<string> mInventoryItemDataDic_key = new List<string>();
        public List<List<InventoryItemData>> mInventoryItemDataDic_Value = new List<List<InventoryItemData>>();
        public InventorySystemCollector(PlayerModel playerModel)
        {
            mPlayerModel = playerModel;
        }

        public override void Collect()
        {
            //mContainerDataList
            mContainerDataList.Clear();
            foreach (var item in mPlayerModel.ContainerDataList)
            {
                mContainerDataList.Add(item);
            }
            //mInventoryItemDataDic
            mInventoryItemDataDic_key.Clear();
            mInventoryItemDataDic_Value.Clear();
            foreach (var item in mPlayerModel.InventoryItemDataDic)
            {
                mInventoryItemDataDic_key.Add(item.Key);
                // A new list for each key keeps later additions to, or removals from, the model's
                // list out of the snapshot.
                List<InventoryItemData> dList = new List<InventoryItemData>();
                foreach (var data in item.Value)
                {
                    dList.Add(data);
                }
                mInventoryItemDataDic_Value.Add(dList);
            }
        }

        public override void Apply()
        {
            mPlayerModel.ContainerDataList.Clear();
            foreach (var item in mContainerDataList)
            {
                mPlayerModel.ContainerDataList.Add(item);
            }
            mPlayerModel.InventoryItemDataDic.Clear();
            for (int i = 0; i < mInventoryItemDataDic_key.Count; i++)
            {
                // A new list here too, so changes made during play do not alter the collector's
                // stored lists.
                List<InventoryItemData> t = new List<InventoryItemData>();
                foreach (var item in mInventoryItemDataDic_Value[i])
                {
                    t.Add(item);
                }
                mPlayerModel.InventoryItemDataDic.Add(mInventoryItemDataDic_key[i], t);
            }
        }

        /// <summary>
        /// Only the outer lists are taken by reference, and after this the collector shares them
        /// with source.
        /// </summary>
        public override void CopyFrom(CollectorBase source)
        {
            var target = source as InventorySystemCollector;
            if (target != null)
            {
                mContainerDataList = target.mContainerDataList;
                mInventoryItemDataDic_key = target.mInventoryItemDataDic_key;
                mInventoryItemDataDic_Value = target.mInventoryItemDataDic_Value;
            }
        }
    }
}
