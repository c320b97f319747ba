/*
 * Loads every Dialogue row from the children of a JSON node. It keeps both a list in source order
 * and a dictionary keyed by Id, and both hold the same instances. Lookups go through the
 * dictionary, while ResolveRef walks the list.
 */
namespace cfg.dialogue
{

using System.Collections.Generic;
using Luban;

public class TBDialogue
{
    private readonly Dictionary<int, cfg.dialogue.Dialogue> _dataMap;
    private readonly List<cfg.dialogue.Dialogue> _dataList;
    
    public TBDialogue(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.dialogue.Dialogue>();
        _dataList = new List<cfg.dialogue.Dialogue>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Every child must be a JSON object; a single non-object child stops the whole table
            // load with SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.dialogue.Dialogue _v;
            _v = cfg.dialogue.Dialogue.DeserializeDialogue(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException on a repeated Id after that row is already
            // in _dataList. The constructor then fails, so no table object is produced.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.dialogue.Dialogue> DataMap => _dataMap;
    public List<cfg.dialogue.Dialogue> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown key; Get and the indexer instead throw KeyNotFoundException.
    /// </summary>
    public cfg.dialogue.Dialogue GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.dialogue.Dialogue Get(int key) => _dataMap[key];
    public cfg.dialogue.Dialogue this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

} // cfg.dialogue
