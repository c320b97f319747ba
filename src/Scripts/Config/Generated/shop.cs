/*
 * Reads shop configuration from JSON into immutable objects. TbShop walks the top-level array,
 * builds one Shop per object and indexes it by Id. Each Shop builds its ShopInfo entries from the
 * nested shop_list array in order. Every field's JSON type is checked before conversion, so one
 * malformed value anywhere aborts the whole table with SerializationException. ResolveRef passes
 * the Tables object down the same chain, from TbShop to Shop to ShopInfo, where it ends with
 * nothing to resolve.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.shop
{

public sealed class ShopInfo : Luban.BeanBase
{
    public const int __ID__ = 1205778652;

    public ShopInfo(SimpleJSON.JSONNode _buf) 
    {
        // The int cast goes through SimpleJSON's AsInt, which truncates a fraction, so 3.7 becomes
        // 3. An absent key reads as a non-number and throws.
        if (!_buf["item_id"].IsNumber) { throw new SerializationException(); } ItemId = (int)_buf["item_id"];
        if (!_buf["refresh_probability"].IsNumber) { throw new SerializationException(); } RefreshProbability = (float)_buf["refresh_probability"];
        if (!_buf["count_limit"].IsNumber) { throw new SerializationException(); } CountLimit = (int)_buf["count_limit"];
        // The number is cast straight to FeelLevel with no check that it names a defined member,
        // so 99 loads as an undefined enum value.
        if (!_buf["require_feel_level"].IsNumber) { throw new SerializationException(); } RequireFeelLevel = (cfg.npc.FeelLevel)_buf["require_feel_level"].AsInt;
    }

    public readonly int ItemId;
    public readonly float RefreshProbability;
    public readonly int CountLimit;
    public readonly cfg.npc.FeelLevel RequireFeelLevel;

   public static ShopInfo DeserializeShopInfo(SimpleJSON.JSONNode _buf)
   {
       return new ShopInfo(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Every field, the last one included, is followed by a comma, so the text ends with ",}".
        return "{ "
        + "itemId:" + ItemId + ","
        + "refreshProbability:" + RefreshProbability + ","
        + "countLimit:" + CountLimit + ","
        + "requireFeelLevel:" + RequireFeelLevel + ","
        + "}";
    }
}

public sealed class Shop : Luban.BeanBase
{
    public const int __ID__ = 2144999182;

    public Shop(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (ShopType)_buf["type"].AsInt;
        if (!_buf["temp_stall_prefab"].IsString) { throw new SerializationException(); } TempStallPrefab = (string)_buf["temp_stall_prefab"];
        { if(!_buf["shop_list"].IsArray) { throw new SerializationException(); } ShopList = new List<ShopInfo>(_buf["shop_list"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["shop_list"].Children) { ShopInfo __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = ShopInfo.DeserializeShopInfo(__e0);  ShopList.Add(__v0); }   }
    }

    public readonly int Id;
    public readonly ShopType Type;
    public readonly string TempStallPrefab;
    public readonly List<ShopInfo> ShopList;

   public static Shop DeserializeShop(SimpleJSON.JSONNode _buf)
   {
       return new Shop(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        foreach(var _e in ShopList) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "type:" + Type + ","
        + "tempStallPrefab:" + TempStallPrefab + ","
        + "shopList:" + Luban.StringUtil.CollectionToString(ShopList) + ","
        + "}";
    }
}

public class TbShop
{
    private readonly Dictionary<int, Shop> _dataMap;
    private readonly List<Shop> _dataList;
    
    public TbShop(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Shop>();
        _dataList = new List<Shop>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Shop _v;
            _v = Shop.DeserializeShop(_ele);
            _dataList.Add(_v);
            // Rows keep file order in the list. A repeated Id makes Dictionary.Add throw
            // ArgumentException, which fails the load after the duplicate is already in the list.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Shop> DataMap => _dataMap;
    public List<Shop> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
