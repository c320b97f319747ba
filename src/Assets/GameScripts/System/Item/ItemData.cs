/*
 * Serializable data classes for containers and inventory items. InventoryItemData finds its item
 * and tool config rows by ItemID through ConfigModel. It keeps extra data as a list of string
 * key/value pairs, which SetParam writes as text and GetParam converts back to a requested type.
 */
using System.Collections.Generic;
using QFramework;

namespace Torvibex
{
    [System.Serializable]
    public class ContainerData
    {
        // 容器ID
        public string ContainerID;
        //容器类型
        public int ContainerType;
        //格子数量
        public int SlotCount;
    }

    [System.Serializable]
    public class ItemParam
    {
        public string Key;
        public string Value;
    }

    [System.Serializable]
    public class InventoryItemData
    {
        // 物品版
        public string Counterfoil;
        //容器ID
        public string ContainerID;
        //物品ID
        public int ItemID;
        //数量
        public int Count;
        //格子编号
        public int SlotNumber;
        //位置X
        public int PositionX;
        //位置Y
        public int PositionY;
        //当前耐久
        public float CurDurability;
        // 抗损值
        public float MaxDurability;
        // 存储参数
        public List<ItemParam> ItemParams = new List<ItemParam>();
        // 滞留拾取
        public bool NotPickUpOnStay = false;

        public cfg.item.Item GetInfoData()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbItem.DataMap[ItemID];
        }

        public cfg.tool.Tool GetToolInfoData()
        {
            return Game.Interface.GetModel<ConfigModel>().GetTable().TbTool.DataMap[ItemID];
        }

        public void SetParam(string key, object value)
        {
            // Only the first pair with a matching key is updated; otherwise a new pair is
            // appended, so each key appears at most once when written through this method.
            var param = ItemParams.Find(p => p.Key == key);
            if (param == null)
            {
                param = new ItemParam { Key = key };
                ItemParams.Add(param);
            }
            // Values are stored as text. Example: SetParam("lv", 3) stores "3". A null value makes
            // ToString throw.
            param.Value = value.ToString();
        }

        public T GetParam<T>(string key, T defaultValue = default)
        {
            var param = ItemParams.Find(p => p.Key == key);
            if (param == null) return defaultValue;
            try
            {
                // Example: "3" read as int gives 3. "abc" read as int makes ChangeType throw, so
                // the default is returned instead. A missing key also gives the default.
                return (T)System.Convert.ChangeType(param.Value, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
