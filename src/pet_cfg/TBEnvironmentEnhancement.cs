/*
 * Reads environment-enhancement rows from a JSON array and keys them by BattleEnvironmentType,
 * allowing one row per environment. The rows are also kept in a list in source order. ResolveRef
 * iterates that list, calling each row's ResolveRef with the tables object.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBEnvironmentEnhancement
{
    private readonly Dictionary<BattleEnvironmentType, cfg.pet.EnvironmentEnhancement> _dataMap;
    private readonly List<cfg.pet.EnvironmentEnhancement> _dataList;
    
    public TBEnvironmentEnhancement(JSONNode _buf)
    {
        _dataMap = new Dictionary<BattleEnvironmentType, cfg.pet.EnvironmentEnhancement>();
        _dataList = new List<cfg.pet.EnvironmentEnhancement>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object throws SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.EnvironmentEnhancement _v;
            _v = cfg.pet.EnvironmentEnhancement.DeserializeEnvironmentEnhancement(_ele);
            _dataList.Add(_v);
            // The key comes from BattleEnvironment. A duplicate environment makes Dictionary.Add
            // throw ArgumentException, stopping the load.
            _dataMap.Add(_v.BattleEnvironment, _v);
        }
        
    }

    public Dictionary<BattleEnvironmentType, cfg.pet.EnvironmentEnhancement> DataMap => _dataMap;
    public List<cfg.pet.EnvironmentEnhancement> DataList => _dataList;

    /// <summary>
    /// For an environment with no row, GetOrDefault gives null. Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.pet.EnvironmentEnhancement GetOrDefault(BattleEnvironmentType key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.EnvironmentEnhancement Get(BattleEnvironmentType key) => _dataMap[key];
    public cfg.pet.EnvironmentEnhancement this[BattleEnvironmentType key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
