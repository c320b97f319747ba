namespace cfg.enemy
{

using System.Collections.Generic;
using Luban;

/// <summary>
/// Loads EnemyEncounter rows from the children of a JSON node into a list that keeps source order
/// and a dictionary keyed by Id. Both hold the same instances, and all accessors read from them
/// after construction.
/// </summary>
public class TBEnemyEncounter
{
    private readonly Dictionary<int, cfg.enemy.EnemyEncounter> _dataMap;
    private readonly List<cfg.enemy.EnemyEncounter> _dataList;
    
    public TBEnemyEncounter(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.enemy.EnemyEncounter>();
        _dataList = new List<cfg.enemy.EnemyEncounter>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child aborts the whole load with SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.enemy.EnemyEncounter _v;
            _v = cfg.enemy.EnemyEncounter.DeserializeEnemyEncounter(_ele);
            _dataList.Add(_v);
            // A repeated Id makes Dictionary.Add throw ArgumentException and fails the
            // constructor, although the row has already been appended to the list.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.enemy.EnemyEncounter> DataMap => _dataMap;
    public List<cfg.enemy.EnemyEncounter> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing id; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.enemy.EnemyEncounter GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.enemy.EnemyEncounter Get(int key) => _dataMap[key];
    public cfg.enemy.EnemyEncounter this[int key] => _dataMap[key];

    /// <summary>
    /// Walks rows in list order. Unlike the other tables here, each row forwards the call to its
    /// TeamData entries.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

} // cfg.enemy
