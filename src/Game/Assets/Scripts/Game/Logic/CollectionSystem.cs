/*
 * Remembers which gathering spots have been collected, keyed by scene name and rounded x/y
 * position. Each record has a lifetime, after which the spot counts as available again. Adding at
 * a key that already exists replaces the record with a fresh timestamp. HasCollectionRecord
 * removes expired records as it finds them, so the list is pruned lazily on lookup.
 */
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Torvibex
{
    public class CollectionRecord
    {
        public string SceneName;
        public int PositionX;
        public int PositionY;
        public long CollectionTimestamp; // 采集发生的时间戳 (毫秒,UTC)
        public long ValidDurationMilliseconds; // 允许重生的毫秒时长 (-1 表示永不消失)

        /// <summary>
        /// 检查此采集记录是否已超过其有效时长
        /// </summary>
        public bool IsExpired()
        {
            // 如果有效时长为 -1，表示永不过期
            if (ValidDurationMilliseconds <= -1)
            {
                // Any duration at or below -1 never expires, not just -1 itself. Otherwise a
                // record collected at 1,000 ms with a 5,000 ms duration expires once the current
                // time passes 6,000, and a duration of 0 expires after the next millisecond.
                return false;
            }
            // 计算当前时间戳
            long currentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // 检查当前时间戳是否是晚于记录时间戳加上有效时长
            return currentTime > (CollectionTimestamp + ValidDurationMilliseconds);
        }

    }
    public class CollectionSystem : AbstractSystem
    {
        /// <summary>
        /// The list is public, so other code can edit it directly. Records added through
        /// AddCollectionRecord stay unique per scene and rounded position.
        /// </summary>
        public List<CollectionRecord> mCollectionRecords = new List<CollectionRecord>();
        protected override void OnInit()
        {
        }
        public void Init()
        {
            mCollectionRecords.Clear();
        }
        /// <summary>
        /// 添加采集记录
        /// </summary>
        public void AddCollectionRecord(string sceneName, Vector3 position, long ValidDurationMilliseconds)
        {
            // Positions are rounded to whole units before matching, so (2.4, 3.6) and (2.0, 4.0)
            // share a record.
            int index = mCollectionRecords.FindIndex(r => r.SceneName == sceneName && r.PositionX == Mathf.RoundToInt(position.x) && r.PositionY == Mathf.RoundToInt(position.y));
            if ( index == -1)
            {
                mCollectionRecords.Add(new CollectionRecord()
                {
                    SceneName = sceneName,   // 保存场景名称
                    PositionX = Mathf.RoundToInt(position.x),
                    PositionY = Mathf.RoundToInt(position.y),
                    CollectionTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ValidDurationMilliseconds = ValidDurationMilliseconds,

                });
            }
            else
            {
                // Replacing the record restarts its timer and may change its duration.
                mCollectionRecords[index] = new CollectionRecord()
                {
                    SceneName = sceneName,   // 保存场景名称
                    PositionX = Mathf.RoundToInt(position.x),
                    PositionY = Mathf.RoundToInt(position.y),
                    CollectionTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    ValidDurationMilliseconds = ValidDurationMilliseconds,

                };
            }
        }

        public void ClearAllRecord()
        {
            mCollectionRecords.Clear();
        }
        /// <summary>
        /// 查询是否存在采集记录
        /// </summary> 
        public bool HasCollectionRecord(string sceneName, Vector3 position)
        {
            int index = mCollectionRecords.FindIndex(r => r.SceneName == sceneName && r.PositionX == Mathf.RoundToInt(position.x) && r.PositionY == Mathf.RoundToInt(position.y));

            if (index == -1)
            {
                return false;
            }

            // 找到了记录，检查是否过期
            if (mCollectionRecords[index].IsExpired())
            {
                // 记录已过期，移除它！
                mCollectionRecords.RemoveAt(index);
                return false; // 确认过期并移除后，返回 false
            }
            else
            {
                // 找到记录且未过期
                return true;
            }
        }
    }
}
