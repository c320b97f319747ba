/*
 * Reads one score-band row of three probabilities from a SimpleJSON object. A value that is not a
 * JSON number throws Luban.SerializationException. TBPointRaceCorrectionScore keys these rows by
 * Id, and ResolveRef has nothing to link.
 */
namespace cfg.enemy {
using Luban;


public sealed class PointRaceCorrectionScore :  Luban.BeanBase 
{
    public PointRaceCorrectionScore(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];
        // The score bounds are separate integers with no ordering or overlap check across rows, so
        // a lookup by score must decide how to treat a score that falls in no band or in several.
        if(!_buf["score_range_min"].IsNumber) { throw new Luban.SerializationException(); }  ScoreRangeMin = (int)_buf["score_range_min"];
        if(!_buf["score_range_max"].IsNumber) { throw new Luban.SerializationException(); }  ScoreRangeMax = (int)_buf["score_range_max"];
        // The probabilities are narrowed to float, with no range check and no check that they
        // total 1.
        if(!_buf["newbie_prob"].IsNumber) { throw new Luban.SerializationException(); }  NewbieProb = (float)_buf["newbie_prob"];
        if(!_buf["intermediate_prob"].IsNumber) { throw new Luban.SerializationException(); }  IntermediateProb = (float)_buf["intermediate_prob"];
        if(!_buf["advanced_prob"].IsNumber) { throw new Luban.SerializationException(); }  AdvancedProb = (float)_buf["advanced_prob"];
    }

    public static PointRaceCorrectionScore DeserializePointRaceCorrectionScore(SimpleJSON.JSONNode _buf)
    {
        return new cfg.enemy.PointRaceCorrectionScore(_buf);
    }

    public readonly int Id;
    public readonly int ScoreRangeMin;
    public readonly int ScoreRangeMax;
    public readonly float NewbieProb;
    public readonly float IntermediateProb;
    public readonly float AdvancedProb;
   
    public const int __ID__ = -618166567;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {

    }
    
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "scoreRangeMin:" + ScoreRangeMin + ","
        + "scoreRangeMax:" + ScoreRangeMax + ","
        + "newbieProb:" + NewbieProb + ","
        + "intermediateProb:" + IntermediateProb + ","
        + "advancedProb:" + AdvancedProb + ","
        + "}";
    }
}
}
