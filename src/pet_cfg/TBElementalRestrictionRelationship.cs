/*
 * Loads elemental restriction rows from a JSON array and indexes each by its Element key, so one
 * element maps to a single row. A parallel list keeps the order the rows appeared in, and
 * ResolveRef uses it to pass the tables object to each row.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBElementalRestrictionRelationship
{
    private readonly Dictionary<Element, cfg.pet.ElementalRestrictionRelationship> _dataMap;
    private readonly List<cfg.pet.ElementalRestrictionRelationship> _dataList;
    
    public TBElementalRestrictionRelationship(JSONNode _buf)
    {
        _dataMap = new Dictionary<Element, cfg.pet.ElementalRestrictionRelationship>();
        _dataList = new List<cfg.pet.ElementalRestrictionRelationship>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // Any child that is not a JSON object makes the constructor throw
            // SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.ElementalRestrictionRelationship _v;
            _v = cfg.pet.ElementalRestrictionRelationship.DeserializeElementalRestrictionRelationship(_ele);
            _dataList.Add(_v);
            // The dictionary key is the row's Key field. A repeated element makes Dictionary.Add
            // throw ArgumentException and the table is not built.
            _dataMap.Add(_v.Key, _v);
        }
        
    }

    public Dictionary<Element, cfg.pet.ElementalRestrictionRelationship> DataMap => _dataMap;
    public List<cfg.pet.ElementalRestrictionRelationship> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null when an element has no row, while Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.pet.ElementalRestrictionRelationship GetOrDefault(Element key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.ElementalRestrictionRelationship Get(Element key) => _dataMap[key];
    public cfg.pet.ElementalRestrictionRelationship this[Element key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
