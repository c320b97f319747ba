/*
 * Loads the audio table from a JSON array. Each child must be an object; it is parsed into an
 * Audio and stored both in a list that keeps file order and in a dictionary keyed by Id.
 */
using Luban;
using SimpleJSON;
using System.Collections.Generic;

namespace cfg.audio
{
public class TBAudio
{
    private readonly Dictionary<int, Audio> _dataMap;
    private readonly List<Audio> _dataList;
    
    public TBAudio(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Audio>();
        _dataList = new List<Audio>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            Audio _v;
            _v = Audio.DeserializeAudio(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException on a repeated Id, so two rows sharing an id
            // abort the whole table load.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, cfg.audio.Audio> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.audio.Audio> DataList => _dataList;

    /// <summary>
    /// Returns null for an absent key, whereas Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.audio.Audio GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.audio.Audio Get(int key) => _dataMap[key];
    public cfg.audio.Audio this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
