/*
 * Loads PointRaceCorrectionBaseLevel rows from the children of a JSON node into a source-ordered
 * list and an Id-keyed dictionary that share the same instances. Lookup is by id only, and
 * selecting a row by level has to scan DataList.
 */
namespace cfg.enemy
{

using System.Collections.Generic;
using Luban;

public class TBPointRaceCorrectionBaseLevel
{
    private readonly Dictionary<int, cfg.enemy.PointRaceCorrectionBaseLevel> _dataMap;
    private readonly List<cfg.enemy.PointRaceCorrectionBaseLevel> _dataList;
    
    public TBPointRaceCorrectionBaseLevel(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.enemy.PointRaceCorrectionBaseLevel>();
        _dataList = new List<cfg.enemy.PointRaceCorrectionBaseLevel>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Every child must be a JSON object, otherwise the whole table fails with
            // SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.enemy.PointRaceCorrectionBaseLevel _v;
            _v = cfg.enemy.PointRaceCorrectionBaseLevel.DeserializePointRaceCorrectionBaseLevel(_ele);
            _dataList.Add(_v);
            // Dictionary.Add rejects a duplicate Id with ArgumentException, which fails
            // construction of the table.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.enemy.PointRaceCorrectionBaseLevel> DataMap => _dataMap;
    public List<cfg.enemy.PointRaceCorrectionBaseLevel> DataList => _dataList;

    /// <summary>
    /// Returns null when the id is absent, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.enemy.PointRaceCorrectionBaseLevel GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.enemy.PointRaceCorrectionBaseLevel Get(int key) => _dataMap[key];
    public cfg.enemy.PointRaceCorrectionBaseLevel this[int key] => _dataMap[key];

    /// <summary>
    /// Each row's ResolveRef is empty, so the loop has no effect beyond visiting the rows.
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
