/*
 * Loads the string-keyed common table from a JSON array. Each element must be a JSON object and
 * becomes a Common row, appended to the list and indexed by its Key.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;

namespace cfg.common
{
public class TBCommon
{
    private readonly Dictionary<string, Common> _dataMap;
    private readonly List<Common> _dataList;
    
    public TBCommon(JSONNode _buf)
    {
        _dataMap = new Dictionary<string, Common>();
        _dataList = new List<Common>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            Common _v;
            _v = Common.DeserializeCommon(_ele);
            _dataList.Add(_v);
            // Keys are case-sensitive strings under the default comparer, so "A" and "a" are
            // different entries, while an exact repeat makes Add throw.
            _dataMap.Add(_v.Key, _v);
        }
    }

    public System.Collections.Generic.Dictionary<string, cfg.common.Common> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.common.Common> DataList => _dataList;

    /// <summary>
    /// Passing null as the key makes Dictionary.TryGetValue throw ArgumentNullException instead of
    /// returning null.
    /// </summary>
    public cfg.common.Common GetOrDefault(string key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.common.Common Get(string key) => _dataMap[key];
    public cfg.common.Common this[string key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
