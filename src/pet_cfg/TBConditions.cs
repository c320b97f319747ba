/*
 * Builds the conditions table from a JSON array. Each row is keyed by its ConditionsType, so every
 * type resolves to at most one row, and the rows are also kept in source order. ResolveRef walks
 * that order and hands the tables object to each row.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBConditions
{
    private readonly Dictionary<ConditionsType, cfg.pet.Conditions> _dataMap;
    private readonly List<cfg.pet.Conditions> _dataList;
    
    public TBConditions(JSONNode _buf)
    {
        _dataMap = new Dictionary<ConditionsType, cfg.pet.Conditions>();
        _dataList = new List<cfg.pet.Conditions>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A non-object child ends loading with SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.Conditions _v;
            _v = cfg.pet.Conditions.DeserializeConditions(_ele);
            _dataList.Add(_v);
            // Rows are keyed by Type, and Dictionary.Add throws ArgumentException when a type
            // repeats.
            _dataMap.Add(_v.Type, _v);
        }
        
    }

    public Dictionary<ConditionsType, cfg.pet.Conditions> DataMap => _dataMap;
    public List<cfg.pet.Conditions> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null for a type without a row. Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.pet.Conditions GetOrDefault(ConditionsType key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.Conditions Get(ConditionsType key) => _dataMap[key];
    public cfg.pet.Conditions this[ConditionsType key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
