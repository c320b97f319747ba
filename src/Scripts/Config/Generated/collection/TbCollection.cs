/*
 * Loads the collection table from a JSON array. Each element must be a JSON object, which
 * Collection.DeserializeCollection turns into a row. Rows are kept in file order in the list and
 * by Id in the dictionary, and both views share the same row objects.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;

namespace cfg.collection
{
public class TbCollection
{
    private readonly Dictionary<int, Collection> _dataMap;
    private readonly List<Collection> _dataList;
    
    public TbCollection(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Collection>();
        _dataList = new List<Collection>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            Collection _v;
            _v = Collection.DeserializeCollection(_ele);
            _dataList.Add(_v);
            // A second row with an Id already present makes Add throw, so ids must be unique
            // across the file.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, cfg.collection.Collection> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.collection.Collection> DataList => _dataList;

    public cfg.collection.Collection GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.collection.Collection Get(int key) => _dataMap[key];
    public cfg.collection.Collection this[int key] => _dataMap[key];

    /// <summary>
    /// Walks the list, not the dictionary, so rows are resolved in file order.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
