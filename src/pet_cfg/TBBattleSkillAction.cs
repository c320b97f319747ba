/*
 * Loads battle-skill actions from a JSON array and keys them by their BattleSkillActionType, so
 * each action type maps to one row. The list preserves the source order, and ResolveRef passes the
 * tables object to every row in that order.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Luban;

namespace cfg.pet
{
public class TBBattleSkillAction
{
    private readonly Dictionary<BattleSkillActionType, cfg.pet.BattleSkillAction> _dataMap;
    private readonly List<cfg.pet.BattleSkillAction> _dataList;
    
    public TBBattleSkillAction(JSONNode _buf)
    {
        _dataMap = new Dictionary<BattleSkillActionType, cfg.pet.BattleSkillAction>();
        _dataList = new List<cfg.pet.BattleSkillAction>();
        
        foreach(JSONNode _ele in _buf.Children)
        {
            // Each child must be a JSON object, or SerializationException is thrown.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.pet.BattleSkillAction _v;
            _v = cfg.pet.BattleSkillAction.DeserializeBattleSkillAction(_ele);
            _dataList.Add(_v);
            // The key is the row's Type. Two rows sharing a type make Dictionary.Add throw
            // ArgumentException and abort loading.
            _dataMap.Add(_v.Type, _v);
        }
        
    }

    public Dictionary<BattleSkillActionType, cfg.pet.BattleSkillAction> DataMap => _dataMap;
    public List<cfg.pet.BattleSkillAction> DataList => _dataList;

    /// <summary>
    /// An action type with no row makes GetOrDefault return null. Get and the indexer throw
    /// KeyNotFoundException for the same key.
    /// </summary>
    public cfg.pet.BattleSkillAction GetOrDefault(BattleSkillActionType key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.pet.BattleSkillAction Get(BattleSkillActionType key) => _dataMap[key];
    public cfg.pet.BattleSkillAction this[BattleSkillActionType key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
