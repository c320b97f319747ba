/*
 * Builds a read-only record of four skill-use settings from one JSON object and can print it back
 * as text. Each field's JSON type is checked before it is read, and any mismatch throws
 * SerializationException.
 */
using Luban;
using SimpleJSON;


namespace cfg.pet
{
public sealed class SkillUseConditions :  Luban.BeanBase 
{
    public SkillUseConditions(JSONNode _buf) 
    {
        // A single bad field aborts the constructor, so a half-filled instance is never returned.
        // The three integer fields must be JSON numbers.
        if(!_buf["cool_down"].IsNumber) throw new SerializationException(); CoolDown = (int)_buf["cool_down"];
        if(!_buf["current_round"].IsNumber) throw new SerializationException(); CurrentRound = (int)_buf["current_round"];
        if(!_buf["use_on_asleep"].IsNumber) throw new SerializationException(); UseOnAsleep = (int)_buf["use_on_asleep"];
        // This field must be a JSON boolean. A 0 or 1 here fails the IsBoolean check and throws.
        if(!_buf["need_first_turn"].IsBoolean) throw new SerializationException(); NeedFirstTurn = (bool)_buf["need_first_turn"];
    }

    public static SkillUseConditions DeserializeSkillUseConditions(JSONNode _buf)
    {
        return new SkillUseConditions(_buf);
    }

    public readonly int CoolDown;
    public readonly int CurrentRound;
    public readonly int UseOnAsleep;
    public readonly bool NeedFirstTurn;
   

    public const int __ID__ = -1980875235;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Fields are joined with a trailing comma before the brace. For example, values 3, 0, 1
        // and true give "{ coolDown:3,currentRound:0,useOnAsleep:1,needFirstTurn:True,}".
        return "{ "
        + "coolDown:" + CoolDown + ","
        + "currentRound:" + CurrentRound + ","
        + "useOnAsleep:" + UseOnAsleep + ","
        + "needFirstTurn:" + NeedFirstTurn + ","
        + "}";
    }
}

}
