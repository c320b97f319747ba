/*
 * Builds the manage-skill table from a JSON array, indexing each row by its ManageSkillType and
 * keeping a list in source order. The Mining rows carry a ManageSkillType value of the same enum
 * type. ResolveRef runs over the list.
 */
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBManageSkill
{
    private readonly Dictionary<ManageSkillType, cfg.pet.ManageSkill> _dataMap;
    private readonly List<cfg.pet.ManageSkill> _dataList;
    
    public TBManageSkill(JSONNode _buf)
    {
        _dataMap = new Dictionary<ManageSkillType, cfg.pet.ManageSkill>();
        _dataList = new List<cfg.pet.ManageSkill>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // Non-object children cause SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.ManageSkill _v;
            _v = cfg.pet.ManageSkill.DeserializeManageSkill(_ele);
            _dataList.Add(_v);
            // Each ManageSkillType may appear only once, or Dictionary.Add throws
            // ArgumentException.
            _dataMap.Add(_v.ManageSkillType, _v);
        }
        
    }

    public Dictionary<ManageSkillType, cfg.pet.ManageSkill> DataMap => _dataMap;
    public List<cfg.pet.ManageSkill> DataList => _dataList;

    /// <summary>
    /// A missing type gives null from GetOrDefault, and KeyNotFoundException from Get or the
    /// indexer.
    /// </summary>
    public cfg.pet.ManageSkill GetOrDefault(ManageSkillType key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.ManageSkill Get(ManageSkillType key) => _dataMap[key];
    public cfg.pet.ManageSkill this[ManageSkillType key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
