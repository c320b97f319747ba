/*
 * Parses a small reference entry from a JSON object with three required integers: target id, count
 * and weight. A missing or non-numeric value throws SerializationException.
 */
using Luban;
using SimpleJSON;

namespace cfg.craft
{
public sealed class CraftTarget :  Luban.BeanBase 
{
    public CraftTarget(JSONNode _buf) 
    {
        {if(!_buf["target_id"].IsNumber) { throw new SerializationException(); }  TargetId = (int)_buf["target_id"]; }
        {if(!_buf["num"].IsNumber) { throw new SerializationException(); }  Num = (int)_buf["num"]; }
        {if(!_buf["weight"].IsNumber) { throw new SerializationException(); }  Weight = (int)_buf["weight"]; }
    }

    public static CraftTarget DeserializeCraftTarget(JSONNode _buf)
    {
        return new craft.CraftTarget(_buf);
    }

    public readonly int TargetId;
    public readonly int Num;
    /// <summary>
    /// Read as a required integer like the other two fields; nothing in this type interprets its
    /// value.
    /// </summary>
    public readonly int Weight;
   
    public const int __ID__ = 64829667;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// TargetId is kept as a bare integer and is not looked up here, so there is nothing to
    /// resolve.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "targetId:" + TargetId + ","
        + "num:" + Num + ","
        + "weight:" + Weight + ","
        + "}";
    }
}

}
