/*
 * Parses one buildable-structure row from a JSON object. It reads text fields, a tag list of enum
 * values, costs in gold and ItemExchange entries, limits, two id lists and a mining id. Every
 * value is type-checked, and SerializationException is thrown at the first mismatch. ResolveRef
 * resolves the nested cost entries and turns the craft and farm id lists into parallel lists of
 * row objects looked up in tables.TBCraft and tables.TBFarm. ToString prints the raw ids rather
 * than the resolved rows.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;
using System;

namespace cfg.construction
{

public sealed class Construction :  Luban.BeanBase 
{
    /// <summary>
    /// Tag elements must be JSON numbers and are cast to ConstructionTag without a range check. The
    /// two id lists need arrays of numbers, and an empty array gives an empty list. MiningId is
    /// read inside the same block as FarmIdList but is an ordinary required number.
    /// </summary>
    public Construction(JSONNode _buf) 
    {
        {if(!_buf["id"].IsNumber) { throw new SerializationException(); }  Id = (int)_buf["id"]; }
        {if(!_buf["name"].IsString) { throw new SerializationException(); }  Name = (string)_buf["name"]; }
        {if(!_buf["desc"].IsString) { throw new SerializationException(); }  Desc = (string)_buf["desc"]; }
        {var __json0 = _buf["tag"]; if(!__json0.IsArray) { throw new SerializationException(); } Tag = new System.Collections.Generic.List<cfg.construction.ConstructionTag>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.construction.ConstructionTag __v0;  { if(!__e0.IsNumber) { throw new SerializationException(); }  __v0 = (cfg.construction.ConstructionTag)__e0.AsInt; }  Tag.Add(__v0); }   }
        {if(!_buf["prefabName"].IsString) { throw new SerializationException(); }  PrefabName = (string)_buf["prefabName"]; }
        {if(!_buf["icon"].IsString) { throw new SerializationException(); }  Icon = (string)_buf["icon"]; }
        {if(!_buf["expend_gold"].IsNumber) { throw new SerializationException(); }  ExpendGold = (int)_buf["expend_gold"]; }
        {if(!_buf["need_lock"].IsBoolean) { throw new SerializationException(); }  NeedLock = _buf["need_lock"]; }
        {if(!_buf["on_menu"].IsBoolean) { throw new SerializationException(); }  OnMenu = _buf["on_menu"]; }
        { var __json0 = _buf["expend_item"]; if(!__json0.IsArray) { throw new SerializationException(); } ExpendItem = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0;  { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  ExpendItem.Add(__v0); }   }
        {if(!_buf["workload"].IsNumber) { throw new SerializationException(); }  Workload = (int)_buf["workload"]; }
        {if(!_buf["upper_limit"].IsNumber) { throw new SerializationException(); }  UpperLimit = (int)_buf["upper_limit"]; }
        {if(!_buf["max_worker_count"].IsNumber) { throw new SerializationException(); }  MaxWorkerCount = (int)_buf["max_worker_count"]; }
        { {var __json1 = _buf["craft_id_List"]; if(!__json1.IsArray) { throw new SerializationException(); } CraftIdList = new System.Collections.Generic.List<int>(__json1.Count); foreach(JSONNode __e1 in __json1.Children) { int __v1;  { if(!__e1.IsNumber) { throw new SerializationException(); }  __v1 = (int)__e1; }  CraftIdList.Add(__v1); }   }
         }
        { {var __json1 = _buf["farm_id_List"]; if(!__json1.IsArray) { throw new SerializationException(); } FarmIdList = new System.Collections.Generic.List<int>(__json1.Count); foreach(JSONNode __e1 in __json1.Children) { int __v1;  { if(!__e1.IsNumber) { throw new SerializationException(); }  __v1 = (int)__e1; }  FarmIdList.Add(__v1); }   }
         {if(!_buf["mining_id"].IsNumber) { throw new SerializationException(); }  MiningId = (int)_buf["mining_id"]; }
        }
    }

    public static Construction DeserializeConstruction(JSONNode _buf)
    {
        return new construction.Construction(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Desc;
    public readonly System.Collections.Generic.List<cfg.construction.ConstructionTag> Tag;
    public readonly string PrefabName;
    public readonly string Icon;
    public readonly int ExpendGold;
    public readonly bool NeedLock;
    public readonly bool OnMenu;
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> ExpendItem;
    public readonly int Workload;
    public readonly int UpperLimit;
    public readonly int MaxWorkerCount;
    /// <summary>
    /// Mutable and null until ResolveRef runs. Afterwards it has the same length and order as
    /// CraftIdList.
    /// </summary>
    public readonly System.Collections.Generic.List<int> CraftIdList;
    public System.Collections.Generic.List<cfg.craft.Craft> CraftIdList_Ref;
    public readonly System.Collections.Generic.List<int> FarmIdList;
    /// <summary>
    /// Built like CraftIdList_Ref but looked up in tables.TBFarm; it stays null before ResolveRef.
    /// </summary>
    public System.Collections.Generic.List<cfg.farm.Farm> FarmIdList_Ref;
    /// <summary>
    /// Kept as a bare id; ResolveRef does not look it up in any table.
    /// </summary>
    public readonly int MiningId;
   
    public const int __ID__ = 352459502;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Each call replaces both _Ref lists with new ones, so calling it again rebuilds them.
    /// GetOrDefault puts null in place of an unknown id. For example, CraftIdList [3, 99] with only
    /// id 3 in TBCraft yields [craft 3, null].
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in ExpendItem) { if(_e != null) _e.ResolveRef(tables); }
        CraftIdList_Ref = new System.Collections.Generic.List<cfg.craft.Craft>();
        foreach(var _e in CraftIdList) { CraftIdList_Ref.Add(tables.TBCraft.GetOrDefault(_e)); }
        FarmIdList_Ref = new System.Collections.Generic.List<cfg.farm.Farm>();
        foreach(var _e in FarmIdList) { FarmIdList_Ref.Add(tables.TBFarm.GetOrDefault(_e)); }
    }

    /// <summary>
    /// Lists the id lists, not the resolved _Ref lists, so the output is the same before and after
    /// ResolveRef.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "tag:" + Luban.StringUtil.CollectionToString(Tag) + ","
        + "prefabName:" + PrefabName + ","
        + "icon:" + Icon + ","
        + "expendGold:" + ExpendGold + ","
        + "needLock:" + NeedLock + ","
        + "onMenu:" + OnMenu + ","
        + "expendItem:" + Luban.StringUtil.CollectionToString(ExpendItem) + ","
        + "workload:" + Workload + ","
        + "upperLimit:" + UpperLimit + ","
        + "maxWorkerCount:" + MaxWorkerCount + ","
        + "craftIdList:" + Luban.StringUtil.CollectionToString(CraftIdList) + ","
        + "farmIdList:" + Luban.StringUtil.CollectionToString(FarmIdList) + ","
        + "miningId:" + MiningId + ","
        + "}";
    }
}

}
