/*
 * Parses one crafting recipe from a JSON object into read-only fields. These are scalar settings,
 * a primary CraftTarget, a list of ItemExchange entries, an extra probability and a list of extra
 * CraftTarget entries. Nested objects are built by their own Deserialize methods. Every value is
 * type-checked, and SerializationException is thrown at the first mismatch, so a bad field leaves
 * no partial Craft behind. ResolveRef passes the Tables object down to the nested target and to
 * both lists, and ToString renders every field.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;
using System;

namespace cfg.craft
{

public sealed class Craft :  Luban.BeanBase 
{
    /// <summary>
    /// Fields are read in declaration order. A key that is absent or holds the wrong JSON kind
    /// fails its Is check and throws. The two enum fields are cast from AsInt with no range check,
    /// so any integer in the file becomes an enum value even if no member has it.
    /// </summary>
    public Craft(JSONNode _buf) 
    {
        {if(!_buf["id"].IsNumber) { throw new SerializationException(); }  Id = (int)_buf["id"]; }
        {if(!_buf["craft_type"].IsNumber) { throw new SerializationException(); }  CraftType = (cfg.craft.CraftType)_buf["craft_type"].AsInt; }
        {if(!_buf["workload"].IsNumber) { throw new SerializationException(); }  Workload = (float)_buf["workload"]; }
        {if(!_buf["manage_skill_type"].IsNumber) { throw new SerializationException(); }  ManageSkillType = (cfg.pet.ManageSkillType)_buf["manage_skill_type"].AsInt; }
        {if(!_buf["need_skill_Level"].IsNumber) { throw new SerializationException(); }  NeedSkillLevel = (int)_buf["need_skill_Level"]; }
        {if(!_buf["max_worker_count"].IsNumber) { throw new SerializationException(); }  MaxWorkerCount = (int)_buf["max_worker_count"]; }
        {if(!_buf["craft_target"].IsObject) { throw new SerializationException(); }  CraftTarget = cfg.craft.CraftTarget.DeserializeCraftTarget(_buf["craft_target"]);  }
        {var __json0 = _buf["exchange_list"]; if(!__json0.IsArray) { throw new SerializationException(); } ExchangeList = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0;  { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  ExchangeList.Add(__v0); }   }
        {if(!_buf["extra_probability"].IsNumber) { throw new SerializationException(); }  ExtraProbability = (float)_buf["extra_probability"]; }
        { var __json0 = _buf["extra_craft_target"]; if(!__json0.IsArray) { throw new SerializationException(); } ExtraCraftTarget = new System.Collections.Generic.List<cfg.craft.CraftTarget>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.craft.CraftTarget __v0;  { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.craft.CraftTarget.DeserializeCraftTarget(__e0); }  ExtraCraftTarget.Add(__v0); }   }
        {if(!_buf["need_lock"].IsBoolean) { throw new SerializationException(); }  NeedLock = _buf["need_lock"]; }
    }

    public static Craft DeserializeCraft(JSONNode _buf)
    {
        return new craft.Craft(_buf);
    }

    public readonly int Id;
    public readonly cfg.craft.CraftType CraftType;
    public readonly float Workload;
    public readonly cfg.pet.ManageSkillType ManageSkillType;
    public readonly int NeedSkillLevel;
    public readonly int MaxWorkerCount;
    public readonly cfg.craft.CraftTarget CraftTarget;
    /// <summary>
    /// Built with capacity equal to the JSON array length. An empty array gives an empty list,
    /// never null, and any non-object element throws.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> ExchangeList;
    public readonly float ExtraProbability;
    /// <summary>
    /// Parsed like ExchangeList, but each element is a CraftTarget; an empty array yields an empty
    /// list.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.craft.CraftTarget> ExtraCraftTarget;
    public readonly bool NeedLock;
   
    public const int __ID__ = 964864178;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Skips null entries in the two lists and forwards tables to each remaining nested bean.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        CraftTarget?.ResolveRef(tables);
        foreach(var _e in ExchangeList) { if(_e != null) _e.ResolveRef(tables); }
        foreach(var _e in ExtraCraftTarget) { if(_e != null) _e.ResolveRef(tables); }
    }

    /// <summary>
    /// Every field, including the last, is followed by a comma. For example, a recipe with id 5
    /// ends as "needLock:False,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "craftType:" + CraftType + ","
        + "workload:" + Workload + ","
        + "manageSkillType:" + ManageSkillType + ","
        + "needSkillLevel:" + NeedSkillLevel + ","
        + "maxWorkerCount:" + MaxWorkerCount + ","
        + "craftTarget:" + CraftTarget + ","
        + "exchangeList:" + Luban.StringUtil.CollectionToString(ExchangeList) + ","
        + "extraProbability:" + ExtraProbability + ","
        + "extraCraftTarget:" + Luban.StringUtil.CollectionToString(ExtraCraftTarget) + ","
        + "needLock:" + NeedLock + ","
        + "}";
    }
}

}
