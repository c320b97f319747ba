/*
 * Reads one level-band row of three base probabilities from a SimpleJSON object. Every value must
 * be a JSON number, or Luban.SerializationException is thrown. TBPointRaceCorrectionBaseLevel
 * stores these rows by Id. There are no cross-table fields, so ResolveRef is empty.
 */
namespace cfg.enemy {
using Luban;


public sealed class PointRaceCorrectionBaseLevel :  Luban.BeanBase 
{
    public PointRaceCorrectionBaseLevel(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];
        // The range bounds are read as independent integers. Nothing here checks that the minimum
        // is not above the maximum, or that bands from different rows avoid overlapping; callers
        // that choose a row by level must handle gaps or overlaps.
        if(!_buf["level_range_min"].IsNumber) { throw new Luban.SerializationException(); }  LevelRangeMin = (int)_buf["level_range_min"];
        if(!_buf["level_range_max"].IsNumber) { throw new Luban.SerializationException(); }  LevelRangeMax = (int)_buf["level_range_max"];
        // The three probabilities are narrowed to float and not validated: no range check, and no
        // check that they sum to 1.
        if(!_buf["newbie_prob_base"].IsNumber) { throw new Luban.SerializationException(); }  NewbieProbBase = (float)_buf["newbie_prob_base"];
        if(!_buf["intermediate_prob_base"].IsNumber) { throw new Luban.SerializationException(); }  IntermediateProbBase = (float)_buf["intermediate_prob_base"];
        if(!_buf["advanced_prob_base"].IsNumber) { throw new Luban.SerializationException(); }  AdvancedProbBase = (float)_buf["advanced_prob_base"];
    }

    public static PointRaceCorrectionBaseLevel DeserializePointRaceCorrectionBaseLevel(SimpleJSON.JSONNode _buf)
    {
        return new cfg.enemy.PointRaceCorrectionBaseLevel(_buf);
    }

    public readonly int Id;
    public readonly int LevelRangeMin;
    public readonly int LevelRangeMax;
    public readonly float NewbieProbBase;
    public readonly float IntermediateProbBase;
    public readonly float AdvancedProbBase;
   
    public const int __ID__ = 1876036602;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {

    }
    
    public override string ToString()
    {
        // Produces one label:value pair per field, each followed by a comma, inside "{ " and "}".
        return "{ "
        + "id:" + Id + ","
        + "levelRangeMin:" + LevelRangeMin + ","
        + "levelRangeMax:" + LevelRangeMax + ","
        + "newbieProbBase:" + NewbieProbBase + ","
        + "intermediateProbBase:" + IntermediateProbBase + ","
        + "advancedProbBase:" + AdvancedProbBase + ","
        + "}";
    }
}
}
