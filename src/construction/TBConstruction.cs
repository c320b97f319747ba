/*
 * Loads the construction table from a JSON array. Each element must be an object and is parsed
 * into a Construction, then kept both in file order and in a dictionary by Id.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;

namespace cfg.construction
{
public class TBConstruction
{
    private readonly Dictionary<int, Construction> _dataMap;
    private readonly List<Construction> _dataList;
    
    public TBConstruction(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Construction>();
        _dataList = new List<Construction>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            Construction _v;
            _v = Construction.DeserializeConstruction(_ele);
            _dataList.Add(_v);
            // A repeated Id throws from Add and stops the load partway through.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, cfg.construction.Construction> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.construction.Construction> DataList => _dataList;

    public cfg.construction.Construction GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.construction.Construction Get(int key) => _dataMap[key];
    public cfg.construction.Construction this[int key] => _dataMap[key];

    /// <summary>
    /// Each row's ResolveRef looks up craft and farm ids in the given tables. Rows whose ids are
    /// absent there get null slots rather than an error.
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
