/*
 * Deserializes one mining row from a JSON object. It reads enum-typed tool and skill kinds,
 * numeric limits, a workload and an extra probability, plus two lists of ItemExchange entries.
 * Each field is type-checked and a mismatch throws SerializationException. ResolveRef forwards the
 * tables object first to every entry of the main list, then to every entry of the extra list.
 */
using System;
using System.Collections.Generic;
using Luban;
using SimpleJSON;


namespace cfg.mining
{

public sealed class Mining :  Luban.BeanBase 
{
    public Mining(JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new SerializationException(); Id = (int)_buf["id"];
        // Both enums are cast from AsInt with no range check. An integer such as 99 becomes an
        // enum value even if no member has that number, and ToString then prints it as 99.
        if(!_buf["tool_type"].IsNumber) throw new SerializationException(); ToolType = (cfg.tool.ToolType)_buf["tool_type"].AsInt;
        if(!_buf["manage_skill_type"].IsNumber) throw new SerializationException(); ManageSkillType = (cfg.pet.ManageSkillType)_buf["manage_skill_type"].AsInt;
        // Workload is stored as a float, so a JSON number is narrowed from double to float
        // precision.
        if(!_buf["workload"].IsNumber) throw new SerializationException(); Workload = (float)_buf["workload"];
        if(!_buf["max_Item_Storage_Count"].IsNumber) throw new SerializationException(); MaxItemStorageCount = (int)_buf["max_Item_Storage_Count"];
        if(!_buf["max_worker_count"].IsNumber) throw new SerializationException(); MaxWorkerCount = (int)_buf["max_worker_count"];
        { if(!_buf["item_target_list"].IsArray) throw new SerializationException(); var __json0 = _buf["item_target_list"].AsArray; ItemTargetList = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0; { if(!__e0.IsObject) throw new SerializationException(); __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  ItemTargetList.Add(__v0); }   }
        // ExtraProbability is read as a float with no range check. Values outside 0 to 1 are
        // accepted as they are.
        if(!_buf["extra_probability"].IsNumber) throw new SerializationException(); ExtraProbability = (float)_buf["extra_probability"];
        { if(!_buf["extra_item_target_list"].IsArray) throw new SerializationException(); var __json0 = _buf["extra_item_target_list"].AsArray; ExtraItemTargetList = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0; { if(!__e0.IsObject) throw new SerializationException(); __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  ExtraItemTargetList.Add(__v0); }   }
    }

    public static Mining DeserializeMining(JSONNode _buf)
    {
        return new Mining(_buf);
    }

    public readonly int Id;
    public readonly cfg.tool.ToolType ToolType;
    public readonly cfg.pet.ManageSkillType ManageSkillType;
    public readonly float Workload;
    public readonly int MaxItemStorageCount;
    public readonly int MaxWorkerCount;
    /// <summary>
    /// The list is filled in array order, sized to the array length, and is empty rather than null
    /// for an empty array. A non-object element throws.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> ItemTargetList;
    public readonly float ExtraProbability;
    /// <summary>
    /// This list is built by the same steps as ItemTargetList but from the extra_item_target_list
    /// key.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> ExtraItemTargetList;
   

    public const int __ID__ = 1841993678;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        // Both lists are resolved, main list first. Null entries are skipped.
        ItemTargetList.ForEach(_e0 => _e0?.ResolveRef(tables));
        ExtraItemTargetList.ForEach(_e0 => _e0?.ResolveRef(tables));
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "toolType:" + ToolType + ","
        + "manageSkillType:" + ManageSkillType + ","
        + "workload:" + Workload + ","
        + "maxItemStorageCount:" + MaxItemStorageCount + ","
        + "maxWorkerCount:" + MaxWorkerCount + ","
        + "itemTargetList:" + Luban.StringUtil.CollectionToString(ItemTargetList) + ","
        + "extraProbability:" + ExtraProbability + ","
        + "extraItemTargetList:" + Luban.StringUtil.CollectionToString(ExtraItemTargetList) + ","
        + "}";
    }
}

}
