/*
 * Reads the flooring table from JSON. Each Flooring row checks the JSON type of every field and
 * throws SerializationException on the first mismatch. TBFlooring parses the root node's children
 * into a list and an id map. ResolveRef then fills FarmIdList_Ref by looking up each farm ID in
 * TBFarm and forwards to the ExpendItem records.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.flooring
{

public sealed class Flooring : Luban.BeanBase
{
    /// <summary>
    /// Constant type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = -179874034;

    public Flooring(SimpleJSON.JSONNode _buf) 
    {
        // A missing field also fails this check, because SimpleJSON returns a non-number node for
        // an absent key.
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["name"].IsString) { throw new SerializationException(); } Name = (string)_buf["name"];
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        if (!_buf["icon"].IsString) { throw new SerializationException(); } Icon = (string)_buf["icon"];
        { if(!_buf["expend_item"].IsArray) { throw new SerializationException(); } ExpendItem = new List<cfg.item.ItemExchange>(_buf["expend_item"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["expend_item"].Children) { cfg.item.ItemExchange __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.item.ItemExchange.DeserializeItemExchange(__e0);  ExpendItem.Add(__v0); }   }
        { if(!_buf["farm_id_list"].IsArray) { throw new SerializationException(); } FarmIdList = new List<int>(_buf["farm_id_list"].Count); foreach(SimpleJSON.JSONNode __e1 in _buf["farm_id_list"].Children) { int __v1;  if(!__e1.IsNumber) { throw new SerializationException(); }  __v1 = (int)__e1;  FarmIdList.Add(__v1); }   }
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Desc;
    public readonly string Icon;
    public readonly List<cfg.item.ItemExchange> ExpendItem;
    public readonly List<int> FarmIdList;
    /// <summary>
    /// FarmIdList_Ref stays null until ResolveRef runs. After that it holds one entry per
    /// FarmIdList ID, in the same order, taken from TBFarm.GetOrDefault.
    /// </summary>
    public List<cfg.farm.Farm> FarmIdList_Ref;

   public static Flooring DeserializeFlooring(SimpleJSON.JSONNode _buf)
   {
       return new Flooring(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        foreach(var _e in ExpendItem) { _e?.ResolveRef(tables); }
        // A new list is created on each call, so resolving twice rebuilds the list rather than
        // appending duplicates.
        FarmIdList_Ref = new List<cfg.farm.Farm>();
        foreach(var _e in FarmIdList) { FarmIdList_Ref.Add(tables.TBFarm.GetOrDefault(_e)); }
    }

    public override string ToString()
    {
        // The output lists the fields in declaration order with a trailing comma, for example "{
        // id:1,name:...,farmIdList:...,}".
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "icon:" + Icon + ","
        + "expendItem:" + Luban.StringUtil.CollectionToString(ExpendItem) + ","
        + "farmIdList:" + Luban.StringUtil.CollectionToString(FarmIdList) + ","
        + "}";
    }
}

public class TBFlooring
{
    private readonly Dictionary<int, Flooring> _dataMap;
    private readonly List<Flooring> _dataList;
    
    public TBFlooring(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Flooring>();
        _dataList = new List<Flooring>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Each child of the root node must be a JSON object, or loading stops with
            // SerializationException.
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Flooring _v;
            _v = Flooring.DeserializeFlooring(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated Id, so two rows with the same id abort loading.
            // The list keeps the rows in file order.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Flooring> DataMap => _dataMap;
    public List<Flooring> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
