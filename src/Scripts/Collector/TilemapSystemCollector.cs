/*
 * Saves the tilemap system's mBaseTileDataDic, which is keyed by integer pairs, as a list of (int,
 * int) keys and a parallel list of tile lists, and restores it. Unlike the inventory collector,
 * the inner TileData lists are stored as the same objects the tilemap system holds. Changes to
 * those tiles therefore show in the snapshot until the next Collect. CopyFrom shares the other
 * collector's lists.
 */
using System;
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [Serializable]
    public class TilemapSystemCollector : CollectorBase
    {
        [NonSerialized]
        TilemapSystem mTilemapSystem;
        public List<(int, int)> BaseTileData_Key = new List<(int, int)>();
        public List<List<TileData>> BaseTileData_Value = new List<List<TileData>>();

        public TilemapSystemCollector(TilemapSystem tilemapSystem)
        {
            mTilemapSystem = tilemapSystem;
        }

        public override void Collect()
        {
            BaseTileData_Key.Clear();
            BaseTileData_Value.Clear();
            foreach (var item in mTilemapSystem.mBaseTileDataDic)
            {
                BaseTileData_Key.Add(item.Key);
                BaseTileData_Value.Add(item.Value);
            }
        }

        public override void Apply()
        {
            mTilemapSystem.mBaseTileDataDic.Clear();
            for (int i = 0; i < BaseTileData_Key.Count; i++)
            {
                mTilemapSystem.mBaseTileDataDic.Add(BaseTileData_Key[i],BaseTileData_Value[i]);
            }
        }
        
        public override void CopyFrom(CollectorBase source)
        {
            var target = source as TilemapSystemCollector;
            if(target != null)
            {
                BaseTileData_Key = target.BaseTileData_Key;
                BaseTileData_Value = target.BaseTileData_Value;
            }
        }
    }
}
