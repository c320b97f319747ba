/*
 * Loads localized text rows. Each Texts row holds a string key with English, Simplified Chinese
 * and Traditional Chinese strings, and TBTexts indexes the rows by that key. Every field must be a
 * JSON string, so a row with a missing language fails to load instead of falling back.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.local
{

public sealed class Texts : Luban.BeanBase
{
    public const int __ID__ = 327925891;

    public Texts(SimpleJSON.JSONNode _buf) 
    {
        // The key is checked like any other string field. A blank translation must be written as
        // "" rather than omitted or null.
        if (!_buf["key"].IsString) { throw new SerializationException(); } Key = (string)_buf["key"];
        if (!_buf["en"].IsString) { throw new SerializationException(); } En = (string)_buf["en"];
        if (!_buf["zh_cn"].IsString) { throw new SerializationException(); } ZhCN = (string)_buf["zh_cn"];
        if (!_buf["zh_tw"].IsString) { throw new SerializationException(); } ZhTW = (string)_buf["zh_tw"];
    }

    public readonly string Key;
    public readonly string En;
    public readonly string ZhCN;
    public readonly string ZhTW;

   public static Texts DeserializeTexts(SimpleJSON.JSONNode _buf)
   {
       return new Texts(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "en:" + En + ","
        + "zhCN:" + ZhCN + ","
        + "zhTW:" + ZhTW + ","
        + "}";
    }
}

public class TBTexts
{
    private readonly Dictionary<string, Texts> _dataMap;
    private readonly List<Texts> _dataList;
    
    public TBTexts(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<string, Texts>();
        _dataList = new List<Texts>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Texts _v;
            _v = Texts.DeserializeTexts(_ele);
            _dataList.Add(_v);
            // Keys use the dictionary's default ordinal, case-sensitive comparison. A repeated key
            // makes Add throw and stops the load.
            _dataMap.Add(_v.Key, _v);
        }
    }

    /// <summary>
    /// DataMap is the only public way to reach texts, because the list has no accessor.
    /// </summary>
    public Dictionary<string, Texts> DataMap => _dataMap;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
