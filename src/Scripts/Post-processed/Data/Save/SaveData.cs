/*
 * Holds what a save records: version, save time, checksum, title and file path, plus the collector
 * list serialized by Newtonsoft.Json with automatic type names; SaveDataLoadedEvent is an empty
 * marker event.
 */
using System;

using System.Collections.Generic;


using Newtonsoft.Json;


using QFramework;

using UnityEngine;



namespace Torvibex

{
    public class SaveDataLoadedEvent

    {

    }



    [System.Serializable]

    public class SaveData

    {

        public string Version; // 存档版本（用于兼容性）

        public DateTime SaveTime; // 存档时间

        public uint Checksum;

        public string SaveTitle; // 存档标题（如 "Day5-螺糕无名峭壁变异的神兽"）

        public string FilePath; // 存档文件路径



        // 可序列化的物品数据列表

        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]

        public List<CollectorBase> Collectors = new List<CollectorBase>();



    }

}
