/*
 * Loads ability-enhancement rows from a JSON array and indexes them by their BattleAbilityType. A
 * list keeps the source order for iteration and for ResolveRef. Because the key is an enum, each
 * ability type may appear in at most one row.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBAbilityEnhancement
{
    private readonly Dictionary<BattleAbilityType, cfg.pet.AbilityEnhancement> _dataMap;
    private readonly List<cfg.pet.AbilityEnhancement> _dataList;
    
    public TBAbilityEnhancement(JSONNode _buf)
    {
        _dataMap = new Dictionary<BattleAbilityType, cfg.pet.AbilityEnhancement>();
        _dataList = new List<cfg.pet.AbilityEnhancement>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A non-object array element throws SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.AbilityEnhancement _v;
            _v = cfg.pet.AbilityEnhancement.DeserializeAbilityEnhancement(_ele);
            _dataList.Add(_v);
            // A second row with the same AbilityType makes Dictionary.Add throw ArgumentException,
            // so the table fails to load.
            _dataMap.Add(_v.AbilityType, _v);
        }
        
    }

    public Dictionary<BattleAbilityType, cfg.pet.AbilityEnhancement> DataMap => _dataMap;
    public List<cfg.pet.AbilityEnhancement> DataList => _dataList;

    /// <summary>
    /// For a type with no row, GetOrDefault returns null. Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.pet.AbilityEnhancement GetOrDefault(BattleAbilityType key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.AbilityEnhancement Get(BattleAbilityType key) => _dataMap[key];
    public cfg.pet.AbilityEnhancement this[BattleAbilityType key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
