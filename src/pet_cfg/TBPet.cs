/*
 * Loads pet rows from a JSON array into a list in source order and a dictionary keyed by Id. It
 * exposes throwing and null-returning lookups, and ResolveRef forwards the tables object to every
 * pet.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBPet
{
    private readonly Dictionary<int, cfg.pet.Pet> _dataMap;
    private readonly List<cfg.pet.Pet> _dataList;
    
    public TBPet(JSONNode _buf)
    {
        _dataMap = new Dictionary<int, cfg.pet.Pet>();
        _dataList = new List<cfg.pet.Pet>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object aborts loading with SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.Pet _v;
            _v = cfg.pet.Pet.DeserializePet(_ele);
            _dataList.Add(_v);
            // Duplicate pet ids make Dictionary.Add throw ArgumentException.
            _dataMap.Add(_v.Id, _v);
        }
        
    }

    public Dictionary<int, cfg.pet.Pet> DataMap => _dataMap;
    public List<cfg.pet.Pet> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null for an unknown id. Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.pet.Pet GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.Pet Get(int key) => _dataMap[key];
    public cfg.pet.Pet this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
