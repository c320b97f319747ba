/*
 * Holds one team member entry read from a JSON object: a pet config id, a level range, a gender,
 * six integer values named ATKQ through HPQ, and a skills string. Every field is type-checked
 * before its cast, and a mismatch throws SerializationException. ResolveRef has nothing to link.
 */
using Luban;
using SimpleJSON;


namespace cfg.pet
{
public sealed class TeamData :  Luban.BeanBase 
{
    public TeamData(JSONNode _buf) 
    {
        // PetConfigId is an integer read as is. This class does not look it up in any pet table.
        if(!_buf["pet_config_id"].IsNumber) throw new SerializationException(); PetConfigId = (int)_buf["pet_config_id"];
        // LevelMin and LevelMax are each read on their own, and the constructor does not compare
        // them.
        if(!_buf["level_min"].IsNumber) throw new SerializationException(); LevelMin = (int)_buf["level_min"];
        if(!_buf["level_max"].IsNumber) throw new SerializationException(); LevelMax = (int)_buf["level_max"];
        // Gender is a plain integer, with no enum cast or range check.
        if(!_buf["gender"].IsNumber) throw new SerializationException(); Gender = (int)_buf["gender"];
        // ATKQ, DEFQ, SATKQ, SDEFQ, SPEQ and HPQ all follow the same number check and integer
        // cast.
        if(!_buf["ATKQ"].IsNumber) throw new SerializationException(); ATKQ = (int)_buf["ATKQ"];
        if(!_buf["DEFQ"].IsNumber) throw new SerializationException(); DEFQ = (int)_buf["DEFQ"];
        if(!_buf["SATKQ"].IsNumber) throw new SerializationException(); SATKQ = (int)_buf["SATKQ"];
        if(!_buf["SDEFQ"].IsNumber) throw new SerializationException(); SDEFQ = (int)_buf["SDEFQ"];
        if(!_buf["SPEQ"].IsNumber) throw new SerializationException(); SPEQ = (int)_buf["SPEQ"];
        if(!_buf["HPQ"].IsNumber) throw new SerializationException(); HPQ = (int)_buf["HPQ"];
        // Skills is kept as one raw string. Nothing in this class splits or parses it.
        if(!_buf["skills"].IsString) throw new SerializationException(); Skills = (string)_buf["skills"];
    }

    public static TeamData DeserializeTeamData(JSONNode _buf)
    {
        return new TeamData(_buf);
    }

    public readonly int PetConfigId;
    public readonly int LevelMin;
    public readonly int LevelMax;
    public readonly int Gender;
    public readonly int ATKQ;
    public readonly int DEFQ;
    public readonly int SATKQ;
    public readonly int SDEFQ;
    public readonly int SPEQ;
    public readonly int HPQ;
    public readonly string Skills;
   

    public const int __ID__ = 300197814;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Fields are printed in declaration order, each followed by a comma, including the last
        // one before the closing brace.
        return "{ "
        + "petConfigId:" + PetConfigId + ","
        + "levelMin:" + LevelMin + ","
        + "levelMax:" + LevelMax + ","
        + "gender:" + Gender + ","
        + "ATKQ:" + ATKQ + ","
        + "DEFQ:" + DEFQ + ","
        + "SATKQ:" + SATKQ + ","
        + "SDEFQ:" + SDEFQ + ","
        + "SPEQ:" + SPEQ + ","
        + "HPQ:" + HPQ + ","
        + "skills:" + Skills + ","
        + "}";
    }
}

}
