/*
 * Holds one id, index and string value read from a JSON object, checking each field's JSON type
 * and throwing SerializationException on a mismatch. Npc deserializes a list of these.
 */
using System;
using Luban;
using SimpleJSON;


namespace cfg.npc
{

public sealed class Facade :  Luban.BeanBase 
{
    public Facade(JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new SerializationException(); Id = (int)_buf["id"];
        if(!_buf["index"].IsNumber) throw new SerializationException(); Index = (int)_buf["index"];
        // Value must be a JSON string. A number in this slot is rejected rather than converted to
        // text.
        if(!_buf["value"].IsString) throw new SerializationException(); Value = (string)_buf["value"];
    }

    public static Facade DeserializeFacade(JSONNode _buf)
    {
        return new Facade(_buf);
    }

    public readonly int Id;
    public readonly int Index;
    public readonly string Value;
   

    public const int __ID__ = -1390489;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "index:" + Index + ","
        + "value:" + Value + ","
        + "}";
    }
}

}
