/*
 * Loads DialogueEnd rows from the children of a JSON node into a source-ordered list and an
 * Id-keyed dictionary that share the same instances. Lookups use the dictionary, and ResolveRef
 * walks the list.
 */
namespace cfg.dialogue
{

using System.Collections.Generic;
using Luban;

public class TBDialogueEnd
{
    private readonly Dictionary<int, cfg.dialogue.DialogueEnd> _dataMap;
    private readonly List<cfg.dialogue.DialogueEnd> _dataList;
    
    public TBDialogueEnd(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.dialogue.DialogueEnd>();
        _dataList = new List<cfg.dialogue.DialogueEnd>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object aborts loading of the entire table with
            // SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.dialogue.DialogueEnd _v;
            _v = cfg.dialogue.DialogueEnd.DeserializeDialogueEnd(_ele);
            _dataList.Add(_v);
            // A duplicate Id makes Dictionary.Add throw ArgumentException, which fails the
            // constructor even though the row was already appended to the list.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.dialogue.DialogueEnd> DataMap => _dataMap;
    public List<cfg.dialogue.DialogueEnd> DataList => _dataList;

    /// <summary>
    /// Use this when a missing key is expected, because it yields null. Get and the indexer throw
    /// KeyNotFoundException instead.
    /// </summary>
    public cfg.dialogue.DialogueEnd GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.dialogue.DialogueEnd Get(int key) => _dataMap[key];
    public cfg.dialogue.DialogueEnd this[int key] => _dataMap[key];

    /// <summary>
    /// Each DialogueEnd.ResolveRef is empty, so this loop currently changes nothing; it runs in
    /// list order.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

} // cfg.dialogue
