/*
 * Loads a JSON array of NPC objects into a list in source order and a dictionary keyed by Id. It
 * offers both a throwing lookup and a null-returning lookup, and ResolveRef passes the tables
 * object to every row.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.npc
{
public class TBNpc
{
    private readonly Dictionary<int, cfg.npc.Npc> _dataMap;
    private readonly List<cfg.npc.Npc> _dataList;
    
    public TBNpc(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.npc.Npc>();
        _dataList = new List<cfg.npc.Npc>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // Each array element must be a JSON object, or loading stops with
            // SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.npc.Npc _v;
            _v = cfg.npc.Npc.DeserializeNpc(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException on a repeated Id, so two rows with the same
            // id abort the load.
            _dataMap.Add(_v.Id, _v);
        }
        
    }

    public Dictionary<int, cfg.npc.Npc> DataMap => _dataMap;
    public List<cfg.npc.Npc> DataList => _dataList;

    /// <summary>
    /// For a missing id, GetOrDefault returns null while Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.npc.Npc GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.npc.Npc Get(int key) => _dataMap[key];
    public cfg.npc.Npc this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
