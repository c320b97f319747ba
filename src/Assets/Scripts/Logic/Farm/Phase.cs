/*
 * Reads one farm phase from a SimpleJSON object: a phase type, a wait time, the tool and manage
 * skill it requires, and a target workload. Every value must be a JSON number, or
 * Luban.SerializationException is thrown. The record has no id field and refers to no other table,
 * so ResolveRef is empty.
 */
namespace cfg.farm {
using Luban;


public sealed class Phase :  Luban.BeanBase 
{
    public Phase(SimpleJSON.JSONNode _buf) 
    {
        // The phase type, tool and manage-skill integers are cast to their enums without checking
        // them against the defined members, so unknown numbers are kept as is.
        if(!_buf["farm_phase_type"].IsNumber) { throw new Luban.SerializationException(); }  FarmPhaseType = (cfg.farm.FarmPhaseType)_buf["farm_phase_type"].AsInt; 
        // WaitTime and TargetWorkload are narrowed to float and not range-checked, so zero or
        // negative values are accepted.
        if(!_buf["wait_time"].IsNumber) { throw new Luban.SerializationException(); }  WaitTime = (float)_buf["wait_time"];
        if(!_buf["need_tool"].IsNumber) { throw new Luban.SerializationException(); }  NeedTool = (cfg.tool.ToolType)_buf["need_tool"].AsInt; 
        if(!_buf["need_manage_skill"].IsNumber) { throw new Luban.SerializationException(); }  NeedManageSkill = (cfg.pet.ManageSkillType)_buf["need_manage_skill"].AsInt; 
        if(!_buf["target_workload"].IsNumber) { throw new Luban.SerializationException(); }  TargetWorkload = (float)_buf["target_workload"];
    }

    public static Phase DeserializePhase(SimpleJSON.JSONNode _buf)
    {
        return new cfg.farm.Phase(_buf);
    }

    /// <summary>
    /// With no Id field, a Phase cannot be stored in an Id-keyed table the way the other records in
    /// this namespace are.
    /// </summary>
    public readonly cfg.farm.FarmPhaseType FarmPhaseType;
    public readonly float WaitTime;
    public readonly cfg.tool.ToolType NeedTool;
    public readonly cfg.pet.ManageSkillType NeedManageSkill;
    public readonly float TargetWorkload;
   
    public const int __ID__ = -1634378333;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {

    }
    
    public override string ToString()
    {
        // Each field is followed by a comma, the last one included.
        return "{ "
        + "farmPhaseType:" + FarmPhaseType + ","
        + "waitTime:" + WaitTime + ","
        + "needTool:" + NeedTool + ","
        + "needManageSkill:" + NeedManageSkill + ","
        + "targetWorkload:" + TargetWorkload + ","
        + "}";
    }
}
}
