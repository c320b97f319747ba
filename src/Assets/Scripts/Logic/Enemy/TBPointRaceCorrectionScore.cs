/*
 * Loads PointRaceCorrectionScore rows from the children of a JSON node, keeping source order in a
 * list and id lookup in a dictionary over the same instances. Finding the band that contains a
 * given score has to scan DataList, since the dictionary is keyed by id.
 */
namespace cfg.enemy
{

using System.Collections.Generic;
using Luban;

public class TBPointRaceCorrectionScore
{
    private readonly Dictionary<int, cfg.enemy.PointRaceCorrectionScore> _dataMap;
    private readonly List<cfg.enemy.PointRaceCorrectionScore> _dataList;
    
    public TBPointRaceCorrectionScore(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.enemy.PointRaceCorrectionScore>();
        _dataList = new List<cfg.enemy.PointRaceCorrectionScore>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException and stops the whole load.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.enemy.PointRaceCorrectionScore _v;
            _v = cfg.enemy.PointRaceCorrectionScore.DeserializePointRaceCorrectionScore(_ele);
            _dataList.Add(_v);
            // A duplicate Id throws ArgumentException from Dictionary.Add, and the constructor
            // fails.
            _dataMap.Add(_v.Id, _v);
        }
    }
    
    public Dictionary<int, cfg.enemy.PointRaceCorrectionScore> DataMap => _dataMap;
    public List<cfg.enemy.PointRaceCorrectionScore> DataList => _dataList;

    /// <summary>
    /// Gives null for an unknown id; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.enemy.PointRaceCorrectionScore GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.enemy.PointRaceCorrectionScore Get(int key) => _dataMap[key];
    public cfg.enemy.PointRaceCorrectionScore this[int key] => _dataMap[key];

    /// <summary>
    /// The row ResolveRef bodies are empty, so this only iterates.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

} // cfg.enemy
