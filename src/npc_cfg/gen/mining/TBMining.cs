/*
 * Builds the mining table from a JSON array of objects. Each row is kept in source order in a list
 * and indexed by Id in a dictionary. ResolveRef lets every row link its item exchanges.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.mining
{
public class TBMining
{
    private readonly Dictionary<int, cfg.mining.Mining> _dataMap;
    private readonly List<cfg.mining.Mining> _dataList;
    
    public TBMining(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.mining.Mining>();
        _dataList = new List<cfg.mining.Mining>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object throws SerializationException and loading stops.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.mining.Mining _v;
            _v = cfg.mining.Mining.DeserializeMining(_ele);
            _dataList.Add(_v);
            // Ids must be unique, because Dictionary.Add throws ArgumentException on a second row
            // with the same Id.
            _dataMap.Add(_v.Id, _v);
        }
        
    }

    public Dictionary<int, cfg.mining.Mining> DataMap => _dataMap;
    public List<cfg.mining.Mining> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null when the id is absent, while Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.mining.Mining GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.mining.Mining Get(int key) => _dataMap[key];
    public cfg.mining.Mining this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
