/*
 * Parses one gatherable-object row from a JSON object. It reads strings, floats, a tool enum, two
 * ItemExchange lists and a probability, and checks each value's JSON kind before converting it.
 * The first missing or wrongly typed key throws SerializationException. ResolveRef forwards the
 * tables to every non-null entry in both lists, and ToString renders all fields, using
 * Luban.StringUtil for the lists.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;
using System;

namespace cfg.collection
{

public sealed class Collection :  Luban.BeanBase 
{
    /// <summary>
    /// ToolType is cast from AsInt with no check that the integer matches a defined member. Both
    /// list fields require a JSON array, so an empty array is accepted but a missing key throws.
    /// </summary>
    public Collection(JSONNode _buf) 
    {
        {if(!_buf["id"].IsNumber) { throw new SerializationException(); }  Id = (int)_buf["id"]; }
        {if(!_buf["name"].IsString) { throw new SerializationException(); }  Name = (string)_buf["name"]; }
        {if(!_buf["desc"].IsString) { throw new SerializationException(); }  Desc = (string)_buf["desc"]; }
        {if(!_buf["hp"].IsNumber) { throw new SerializationException(); }  Hp = (float)_buf["hp"]; }
        {if(!_buf["tool_type"].IsNumber) { throw new SerializationException(); }  ToolType = (cfg.tool.ToolType)_buf["tool_type"].AsInt; }
        {if(!_buf["reset_time"].IsNumber) { throw new SerializationException(); }  ResetTime = (float)_buf["reset_time"]; }
        {var __json0 = _buf["drop"]; if(!__json0.IsArray) { throw new SerializationException(); } Drop = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0;  { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  Drop.Add(__v0); }   }
        {if(!_buf["extra_drop_probability"].IsNumber) { throw new SerializationException(); }  ExtraDropProbability = (float)_buf["extra_drop_probability"]; }
        { var __json0 = _buf["extra_drop_item"]; if(!__json0.IsArray) { throw new SerializationException(); } ExtraDropItem = new System.Collections.Generic.List<cfg.item.ItemExchange>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.item.ItemExchange __v0;  { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0); }  ExtraDropItem.Add(__v0); }   }
    }

    public static Collection DeserializeCollection(JSONNode _buf)
    {
        return new collection.Collection(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Desc;
    public readonly float Hp;
    public readonly cfg.tool.ToolType ToolType;
    public readonly float ResetTime;
    /// <summary>
    /// Each element must be a JSON object and is built by ItemExchange.DeserializeItemExchange; the
    /// list is pre-sized to the array length.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> Drop;
    public readonly float ExtraDropProbability;
    /// <summary>
    /// Parsed the same way as Drop. It is read separately from ExtraDropProbability, and no code
    /// here links the two.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.item.ItemExchange> ExtraDropItem;
   
    public const int __ID__ = -220902386;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Null entries are skipped. Scalar fields need no resolution, so only the two lists are
    /// visited.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in Drop) { if(_e != null) _e.ResolveRef(tables); }
        foreach(var _e in ExtraDropItem) { if(_e != null) _e.ResolveRef(tables); }
    }

    /// <summary>
    /// Each field ends with a comma, including the last before the closing brace.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "hp:" + Hp + ","
        + "toolType:" + ToolType + ","
        + "resetTime:" + ResetTime + ","
        + "drop:" + Luban.StringUtil.CollectionToString(Drop) + ","
        + "extraDropProbability:" + ExtraDropProbability + ","
        + "extraDropItem:" + Luban.StringUtil.CollectionToString(ExtraDropItem) + ","
        + "}";
    }
}

}
