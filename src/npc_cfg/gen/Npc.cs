/*
 * Deserializes one NPC row: an integer id, three strings and a nested list of Facade objects. The
 * constructor type-checks each JSON field and builds the Facade list in source order. ResolveRef
 * then hands the loaded Tables object to every facade in turn.
 */
using System;
using System.Collections.Generic;
using Luban;
using SimpleJSON;


namespace cfg.npc
{

public sealed class Npc :  Luban.BeanBase 
{
    public Npc(JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new SerializationException(); Id = (int)_buf["id"];
        if(!_buf["name"].IsString) throw new SerializationException(); Name = (string)_buf["name"];
        if(!_buf["desc"].IsString) throw new SerializationException(); Desc = (string)_buf["desc"];
        // Name, Desc and Icon must all be JSON strings, each checked before its cast.
        if(!_buf["icon"].IsString) throw new SerializationException(); Icon = (string)_buf["icon"];
        { if(!_buf["Facades"].IsArray) throw new SerializationException(); var __json0 = _buf["Facades"].AsArray; Facades = new System.Collections.Generic.List<cfg.npc.Facade>(__json0.Count); foreach(JSONNode __e0 in __json0.Children) { cfg.npc.Facade __v0; { if(!__e0.IsObject) throw new SerializationException(); __v0 = cfg.npc.Facade.DeserializeFacade(__e0); }  Facades.Add(__v0); }   }
    }

    public static Npc DeserializeNpc(JSONNode _buf)
    {
        return new Npc(_buf);
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Desc;
    public readonly string Icon;
    /// <summary>
    /// The list is sized to the JSON array's length. An empty array gives an empty list, never
    /// null, and any element that is not a JSON object throws SerializationException.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.npc.Facade> Facades;
   

    public const int __ID__ = 2140499508;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        // Each facade gets the same tables object. The null-conditional call skips any null entry
        // in the list.
        Facades.ForEach(_e0 => _e0?.ResolveRef(tables));
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "icon:" + Icon + ","
        + "Facades:" + Luban.StringUtil.CollectionToString(Facades) + ","
        + "}";
    }
}

}
