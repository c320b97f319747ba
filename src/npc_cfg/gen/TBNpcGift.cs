/*
 * Turns a JSON array of gift objects into NpcGift rows. It keeps them both as an ordered list and
 * as a dictionary keyed by Id. ResolveRef walks the list so that each row links its gift effects.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.npc
{
public class TBNpcGift
{
    private readonly Dictionary<int, cfg.npc.NpcGift> _dataMap;
    private readonly List<cfg.npc.NpcGift> _dataList;
    
    public TBNpcGift(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.npc.NpcGift>();
        _dataList = new List<cfg.npc.NpcGift>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A non-object element stops the whole table with SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.npc.NpcGift _v;
            _v = cfg.npc.NpcGift.DeserializeNpcGift(_ele);
            _dataList.Add(_v);
            // A duplicate Id makes Dictionary.Add throw ArgumentException, and the table is not
            // built.
            _dataMap.Add(_v.Id, _v);
        }
        
    }

    public Dictionary<int, cfg.npc.NpcGift> DataMap => _dataMap;
    public List<cfg.npc.NpcGift> DataList => _dataList;

    /// <summary>
    /// GetOrDefault yields null for an unknown key. Get and the indexer throw KeyNotFoundException
    /// instead.
    /// </summary>
    public cfg.npc.NpcGift GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.npc.NpcGift Get(int key) => _dataMap[key];
    public cfg.npc.NpcGift this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
