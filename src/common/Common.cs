/*
 * Holds one key-value text entry with a description, read from a JSON object whose "key", "value"
 * and "desc" must all be strings. Any other kind throws SerializationException.
 */
using Luban;
using SimpleJSON;

namespace cfg.common
{
public sealed class Common :  Luban.BeanBase 
{
    public Common(JSONNode _buf) 
    {
        {if(!_buf["key"].IsString) { throw new SerializationException(); }  Key = (string)_buf["key"]; }
        {if(!_buf["value"].IsString) { throw new SerializationException(); }  Value = (string)_buf["value"]; }
        {if(!_buf["desc"].IsString) { throw new SerializationException(); }  Desc = (string)_buf["desc"]; }
    }

    public static Common DeserializeCommon(JSONNode _buf)
    {
        return new common.Common(_buf);
    }

    public readonly string Key;
    public readonly string Value;
    public readonly string Desc;
   
    public const int __ID__ = -507010194;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty because every field is a plain string with no link to another table.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "value:" + Value + ","
        + "desc:" + Desc + ","
        + "}";
    }
}

}
