/*
 * Loads character-customisation menus from JSON. TBCharacterCustomMenu builds one
 * CharacterCustomMenu per top-level object and indexes it by Id. Each menu builds its
 * CharacterCustom entries from the nested character_custom array, in order. Each entry keeps a
 * title, a type code cast to CharacterCustomType, and three raw strings for path, options and
 * default. ResolveRef walks the same chain from table to menu to entries, where it stops with
 * nothing to resolve.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.ui
{

public sealed class CharacterCustom : Luban.BeanBase
{
    public const int __ID__ = -1656787840;

    public CharacterCustom(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["title"].IsString) { throw new SerializationException(); } Title = (string)_buf["title"];
        // The type code is cast without a range check, so an undefined number loads as an
        // undefined enum value.
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (CharacterCustomType)_buf["type"].AsInt;
        if (!_buf["path"].IsString) { throw new SerializationException(); } Path = (string)_buf["path"];
        // Options and Def stay as single unparsed strings, and this class does not split them.
        if (!_buf["options"].IsString) { throw new SerializationException(); } Options = (string)_buf["options"];
        if (!_buf["def"].IsString) { throw new SerializationException(); } Def = (string)_buf["def"];
    }

    public readonly string Title;
    public readonly CharacterCustomType Type;
    public readonly string Path;
    public readonly string Options;
    public readonly string Def;

   public static CharacterCustom DeserializeCharacterCustom(SimpleJSON.JSONNode _buf)
   {
       return new CharacterCustom(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The strings print as they are, without quotes, so a comma inside a title blends in with
        // the separators.
        return "{ "
        + "title:" + Title + ","
        + "type:" + Type + ","
        + "path:" + Path + ","
        + "options:" + Options + ","
        + "def:" + Def + ","
        + "}";
    }
}

public sealed class CharacterCustomMenu : Luban.BeanBase
{
    public const int __ID__ = -556157441;

    public CharacterCustomMenu(SimpleJSON.JSONNode _buf) 
    {
        // The id must be a number. The character_custom field that follows must be an array whose
        // elements are all objects, or SerializationException is thrown. An empty array gives an
        // empty list.
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        { if(!_buf["character_custom"].IsArray) { throw new SerializationException(); } CharacterCustom = new List<cfg.ui.CharacterCustom>(_buf["character_custom"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["character_custom"].Children) { cfg.ui.CharacterCustom __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.ui.CharacterCustom.DeserializeCharacterCustom(__e0);  CharacterCustom.Add(__v0); }   }
    }

    public readonly int Id;
    public readonly List<cfg.ui.CharacterCustom> CharacterCustom;

   public static CharacterCustomMenu DeserializeCharacterCustomMenu(SimpleJSON.JSONNode _buf)
   {
       return new CharacterCustomMenu(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        foreach(var _e in CharacterCustom) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "characterCustom:" + Luban.StringUtil.CollectionToString(CharacterCustom) + ","
        + "}";
    }
}

public class TBCharacterCustomMenu
{
    private readonly Dictionary<int, CharacterCustomMenu> _dataMap;
    private readonly List<CharacterCustomMenu> _dataList;
    
    public TBCharacterCustomMenu(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, CharacterCustomMenu>();
        _dataList = new List<CharacterCustomMenu>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            CharacterCustomMenu _v;
            _v = CharacterCustomMenu.DeserializeCharacterCustomMenu(_ele);
            _dataList.Add(_v);
            // Ids must be unique. A repeat throws ArgumentException from Dictionary.Add and aborts
            // the load.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, CharacterCustomMenu> DataMap => _dataMap;
    public List<CharacterCustomMenu> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
