/*
 * Builds one read-only audio record from a JSON object. It requires "id" to be a number and
 * "audio_name" to be a string, and throws SerializationException otherwise. ResolveRef is empty
 * because the record points at no other table.
 */
using Luban;
using SimpleJSON;

namespace cfg.audio
{
public sealed class Audio :  Luban.BeanBase 
{
    public Audio(JSONNode _buf) 
    {
        {if(!_buf["id"].IsNumber) { throw new SerializationException(); }  Id = (int)_buf["id"]; }
        {if(!_buf["audio_name"].IsString) { throw new SerializationException(); }  AudioName = (string)_buf["audio_name"]; }
    }

    public static Audio DeserializeAudio(JSONNode _buf)
    {
        return new audio.Audio(_buf);
    }

    public readonly int Id;
    public readonly string AudioName;
   
    public const int __ID__ = -663979106;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "audioName:" + AudioName + ","
        + "}";
    }
}

}
