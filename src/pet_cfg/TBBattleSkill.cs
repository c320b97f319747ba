/*
 * Reads a JSON array of battle-skill objects into BattleSkill rows, stored both in source order
 * and in a dictionary keyed by Id. It provides lookups that either throw or return null, and
 * ResolveRef passes the tables object to every skill.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBBattleSkill
{
    private readonly Dictionary<int, cfg.pet.BattleSkill> _dataMap;
    private readonly List<cfg.pet.BattleSkill> _dataList;
    
    public TBBattleSkill(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.pet.BattleSkill>();
        _dataList = new List<cfg.pet.BattleSkill>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // Loading stops with SerializationException at the first child that is not a JSON
            // object.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.BattleSkill _v;
            _v = cfg.pet.BattleSkill.DeserializeBattleSkill(_ele);
            _dataList.Add(_v);
            // Skill ids must be distinct. A repeated Id makes Dictionary.Add throw
            // ArgumentException.
            _dataMap.Add(_v.Id, _v);
        }
        
    }

    public Dictionary<int, cfg.pet.BattleSkill> DataMap => _dataMap;
    public List<cfg.pet.BattleSkill> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null for an unknown id, while Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.pet.BattleSkill GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.BattleSkill Get(int key) => _dataMap[key];
    public cfg.pet.BattleSkill this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
