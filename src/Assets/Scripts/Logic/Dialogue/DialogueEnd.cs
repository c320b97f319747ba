/*
 * Reads one dialogue-end record, a numeric id and two strings, from a SimpleJSON object and throws
 * Luban.SerializationException if any field has the wrong JSON kind. TBDialogueEnd builds one of
 * these per row and keys it by Id.
 */
namespace cfg.dialogue {
using System;
using Luban;


public sealed class DialogueEnd :  Luban.BeanBase 
{
    public DialogueEnd(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"];
        if(!_buf["type"].IsString) { throw new Luban.SerializationException(); }  Type = (string)_buf["type"];
        if(!_buf["talk_str"].IsString) { throw new Luban.SerializationException(); }  TalkStr = (string)_buf["talk_str"];
    }

    public static DialogueEnd DeserializeDialogueEnd(SimpleJSON.JSONNode _buf)
    {
        return new cfg.dialogue.DialogueEnd(_buf);
    }

    public readonly int Id;
    public readonly string Type;
    public readonly string TalkStr;
   
    public const int __ID__ = 1787690157;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {

    }
    
    public override string ToString()
    {
        // For id 3, type a and talkStr b, this produces "{ id:3,type:a,talkStr:b,}", with a
        // trailing comma before the closing brace.
        return "{ "
        + "id:" + Id + ","
        + "type:" + Type + ","
        + "talkStr:" + TalkStr + ","
        + "}";
    }
}
}
