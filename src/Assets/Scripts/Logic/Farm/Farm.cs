/*
 * Defines two read-only config records, a farm and one of its targets, built from SimpleJSON nodes
 * for the Luban tables. Each constructor reads its named keys and throws SerializationException
 * when a value has the wrong JSON type. Farm also builds its phase and target lists from arrays of
 * objects. ResolveRef passes the tables on to the child records, and ToString prints every field.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.farm
{

public sealed class FarmTarget : Luban.BeanBase
{
    public const int __ID__ = -138560961;

    public FarmTarget(SimpleJSON.JSONNode _buf) 
    {
        // Both keys must hold JSON numbers, or construction throws.
        if (!_buf["target_id"].IsNumber) { throw new SerializationException(); } TargetId = (int)_buf["target_id"];
        if (!_buf["count"].IsNumber) { throw new SerializationException(); } Count = (int)_buf["count"];
    }

    public readonly int TargetId;
    public readonly int Count;

   /// <summary>
   /// Static factory that Farm calls for each element of its targets array.
   /// </summary>
   public static FarmTarget DeserializeFarmTarget(SimpleJSON.JSONNode _buf)
   {
       return new FarmTarget(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The output keeps a trailing comma, for example '{ targetId:3,count:2,}'.
        return "{ "
        + "targetId:" + TargetId + ","
        + "count:" + Count + ","
        + "}";
    }
}

public sealed class Farm : Luban.BeanBase
{
    public const int __ID__ = -1161404658;

    public Farm(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["pet_id"].IsNumber) { throw new SerializationException(); } PetId = (int)_buf["pet_id"];
        if (!_buf["max_worker_count"].IsNumber) { throw new SerializationException(); } MaxWorkerCount = (int)_buf["max_worker_count"];
        { if(!_buf["phase"].IsArray) { throw new SerializationException(); } Phase = new List<cfg.farm.Phase>(_buf["phase"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["phase"].Children) { cfg.farm.Phase __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.farm.Phase.DeserializePhase(__e0);  Phase.Add(__v0); }   }
        { if(!_buf["targets"].IsArray) { throw new SerializationException(); } Targets = new List<cfg.farm.FarmTarget>(_buf["targets"].Count); foreach(SimpleJSON.JSONNode __e1 in _buf["targets"].Children) { cfg.farm.FarmTarget __v1;  if(!__e1.IsObject) { throw new SerializationException(); }  __v1 = cfg.farm.FarmTarget.DeserializeFarmTarget(__e1);  Targets.Add(__v1); }   }
    }

    public readonly int Id;
    public readonly int PetId;
    public readonly int MaxWorkerCount;
    /// <summary>
    /// Both lists are sized from the JSON array count and filled in array order. Any element that
    /// is not an object makes the constructor throw.
    /// </summary>
    public readonly List<cfg.farm.Phase> Phase;
    public readonly List<cfg.farm.FarmTarget> Targets;

   public static Farm DeserializeFarm(SimpleJSON.JSONNode _buf)
   {
       return new Farm(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // The null-conditional call skips null entries in either list.
        foreach(var _e in Phase) { _e?.ResolveRef(tables); }
        foreach(var _e in Targets) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "petId:" + PetId + ","
        + "maxWorkerCount:" + MaxWorkerCount + ","
        + "phase:" + Luban.StringUtil.CollectionToString(Phase) + ","
        + "targets:" + Luban.StringUtil.CollectionToString(Targets) + ","
        + "}";
    }
}

}
