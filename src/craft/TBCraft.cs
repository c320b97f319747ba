/*
 * Loads the craft table from a JSON array. Each element must be an object and becomes a Craft row.
 * Rows are kept in file order in the list and by Id in the dictionary.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;

namespace cfg.craft
{
public class TBCraft
{
    private readonly Dictionary<int, Craft> _dataMap;
    private readonly List<Craft> _dataList;
    
    public TBCraft(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Craft>();
        _dataList = new List<Craft>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            Craft _v;
            _v = Craft.DeserializeCraft(_ele);
            _dataList.Add(_v);
            // Duplicate Ids make Add throw, and no partial table is returned.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, cfg.craft.Craft> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.craft.Craft> DataList => _dataList;

    public cfg.craft.Craft GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.craft.Craft Get(int key) => _dataMap[key];
    public cfg.craft.Craft this[int key] => _dataMap[key];

    /// <summary>
    /// Forwards tables to each Craft, which in turn resolves its target and both nested lists.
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
