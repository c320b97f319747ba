/*
 * Copies the player model's QuestDatas into a serializable list and restores it. Collect clears
 * the list before copying, so calling it again does not duplicate entries. Apply clears the
 * model's collection and re-adds each saved quest in list order. CopyFrom takes another quest
 * collector's list by reference.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class QuestSystemCollector : CollectorBase
    {
        [NonSerialized]
        PlayerModel mPlayerModel;

        public List<QuestData> QuestDatas = new List<QuestData>();

        public QuestSystemCollector(PlayerModel playerModel)
        {
            mPlayerModel = playerModel;
        }

        public override void Collect()
        {
            QuestDatas.Clear();
            foreach (var item in mPlayerModel.QuestDatas)
            {
                QuestDatas.Add(item);
            }
        }

        public override void Apply()
        {
            mPlayerModel.QuestDatas.Clear();
            foreach (var item in QuestDatas)
            {
                mPlayerModel.QuestDatas.Add(item);
            }
        }
        public override void CopyFrom(CollectorBase source)
        {
            var target = source as QuestSystemCollector;
            if(target != null)
            {
                QuestDatas = target.QuestDatas;
            }
        }
    }
}
