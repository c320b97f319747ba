/*
 * Loads cfg.farm.Farm rows from the children of a JSON node into a source-ordered list and an
 * Id-keyed dictionary over the same instances. The table exposes lookups by id and passes
 * ResolveRef on to every row.
 */
namespace cfg.farm
{

using System.Collections.Generic;
using Luban;

public class TBFarm
{
    private readonly Dictionary<int, cfg.farm.Farm> _dataMap;
    private readonly List<cfg.farm.Farm> _dataList;
    
    public TBFarm(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.farm.Farm>();
        _dataList = new List<cfg.farm.Farm>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.farm.Farm _v;
            // cfg.farm.Farm.DeserializeFarm does the per-field reading. This loader requires only
            // that each child is a JSON object and that the resulting Id is unique.
            _v = cfg.farm.Farm.DeserializeFarm(_ele);
            _dataList.Add(_v);
            // A repeated Id throws ArgumentException, after the row has been appended to the list,
            // and the constructor fails.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.farm.Farm> DataMap => _dataMap;
    public List<cfg.farm.Farm> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing id; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.farm.Farm GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.farm.Farm Get(int key) => _dataMap[key];
    public cfg.farm.Farm this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            // Passes the same Tables instance to each Farm, in list order.
            _v.ResolveRef(tables);
        }
    }
}

} // cfg.farm
