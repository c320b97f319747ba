/*
 * Defines the config row for one score entry and builds it from a JSON object. Each field's JSON
 * type is checked before conversion, the type code is cast to ScoreType, and the preconditions
 * array is copied into a list of strings. Any mismatch throws SerializationException, so one bad
 * field rejects the whole row. ResolveRef has nothing to resolve.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.score
{

/// <summary>
/// 学分
/// </summary>
public sealed class Score : Luban.BeanBase
{
    public const int __ID__ = 422167574;

    public Score(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        // No range check follows the cast, so 42 loads as ScoreType 42 even if no member has that
        // value.
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (ScoreType)_buf["type"].AsInt;
        if (!_buf["score_key"].IsString) { throw new SerializationException(); } ScoreKey = (string)_buf["score_key"];
        if (!_buf["title"].IsString) { throw new SerializationException(); } Title = (string)_buf["title"];
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        if (!_buf["icon"].IsString) { throw new SerializationException(); } Icon = (string)_buf["icon"];
        if (!_buf["bg_sprite"].IsString) { throw new SerializationException(); } BgSprite = (string)_buf["bg_sprite"];
        // Whole numbers are expected, and SimpleJSON's AsInt truncates, so 2.9 would load as 2.
        if (!_buf["score_value"].IsNumber) { throw new SerializationException(); } ScoreValue = (int)_buf["score_value"];
        // After this field, preconditions must be a JSON array holding only strings. An empty
        // array yields an empty list, and entries keep their order.
        if (!_buf["target_count"].IsNumber) { throw new SerializationException(); } TargetCount = (int)_buf["target_count"];
        { if(!_buf["preconditions"].IsArray) { throw new SerializationException(); } Preconditions = new List<string>(_buf["preconditions"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["preconditions"].Children) { string __v0;  if(!__e0.IsString) { throw new SerializationException(); }  __v0 = (string)__e0;  Preconditions.Add(__v0); }   }
    }

    public readonly int Id;
    public readonly ScoreType Type;
    public readonly string ScoreKey;
    public readonly string Title;
    public readonly string Desc;
    public readonly string Icon;
    public readonly string BgSprite;
    public readonly int ScoreValue;
    public readonly int TargetCount;
    public readonly List<string> Preconditions;

   public static Score DeserializeScore(SimpleJSON.JSONNode _buf)
   {
       return new Score(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "type:" + Type + ","
        + "scoreKey:" + ScoreKey + ","
        + "title:" + Title + ","
        + "desc:" + Desc + ","
        + "icon:" + Icon + ","
        + "bgSprite:" + BgSprite + ","
        + "scoreValue:" + ScoreValue + ","
        + "targetCount:" + TargetCount + ","
        + "preconditions:" + Luban.StringUtil.CollectionToString(Preconditions) + ","
        + "}";
    }
}

}
