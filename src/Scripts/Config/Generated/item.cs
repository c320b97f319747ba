/*
 * Defines item rows, item effects and decoration rows, plus the small records nested inside them.
 * Each is built from a JSON object whose fields are type-checked one at a time, throwing
 * SerializationException at the first mismatch. TbItem, TbItemEffect and TbItemDecoration each
 * parse their root node's children in order into a list and an id map. Only TbItem offers Get by
 * key, and TbItemDecoration exposes only its map. The ResolveRef methods here link nothing:
 * Decoration just forwards the call to its nested records, whose ResolveRef methods are empty.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.item
{

/// <summary>
/// 物品交换 (id/数量)
/// </summary>
public sealed class ItemExchange : Luban.BeanBase
{
    /// <summary>
    /// Constant type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 1814660465;

    public ItemExchange(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["num"].IsNumber) { throw new SerializationException(); } Num = (int)_buf["num"];
        if (!_buf["weight"].IsNumber) { throw new SerializationException(); } Weight = (int)_buf["weight"];
        // key_values must be a JSON string. It is stored as written, without any parsing.
        if (!_buf["key_values"].IsString) { throw new SerializationException(); } KeyValues = (string)_buf["key_values"];
    }

    public readonly int Id;
    public readonly int Num;
    public readonly int Weight;
    public readonly string KeyValues;

   public static ItemExchange DeserializeItemExchange(SimpleJSON.JSONNode _buf)
   {
       return new ItemExchange(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// This method is empty but still gets called by containers such as Flooring, so every row type
    /// can be resolved the same way.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "weight:" + Weight + ","
        + "keyValues:" + KeyValues + ","
        + "}";
    }
}

public sealed class Item : Luban.BeanBase
{
    public const int __ID__ = 2107285806;

    public Item(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["name"].IsString) { throw new SerializationException(); } Name = (string)_buf["name"];
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        if (!_buf["icon"].IsString) { throw new SerializationException(); } Icon = (string)_buf["icon"];
        // The number is cast straight to the enum. C# does not check the value, so an int that
        // names no ItemType member is kept as is.
        if (!_buf["item_type"].IsNumber) { throw new SerializationException(); } ItemType = (ItemType)_buf["item_type"].AsInt;
        if (!_buf["item_sub_type"].IsNumber) { throw new SerializationException(); } ItemSubType = (ItemSubType)_buf["item_sub_type"].AsInt;
        // The value must be a JSON boolean; 0, 1 or "true" fail the IsBoolean check.
        if (!_buf["stack_allowed"].IsBoolean) { throw new SerializationException(); } StackAllowed = (bool)_buf["stack_allowed"];
        if (!_buf["max_stack_count"].IsNumber) { throw new SerializationException(); } MaxStackCount = (int)_buf["max_stack_count"];
        // The weight here is a float, while ItemExchange.Weight is an int.
        if (!_buf["weight"].IsNumber) { throw new SerializationException(); } Weight = (float)_buf["weight"];
        if (!_buf["price"].IsNumber) { throw new SerializationException(); } Price = (int)_buf["price"];
        if (!_buf["price_buy"].IsNumber) { throw new SerializationException(); } PriceBuy = (int)_buf["price_buy"];
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string Desc;
    public readonly string Icon;
    public readonly ItemType ItemType;
    public readonly ItemSubType ItemSubType;
    public readonly bool StackAllowed;
    public readonly int MaxStackCount;
    public readonly float Weight;
    public readonly int Price;
    public readonly int PriceBuy;

   public static Item DeserializeItem(SimpleJSON.JSONNode _buf)
   {
       return new Item(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // Enum fields print their member names, or the raw number when the value names no member.
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "desc:" + Desc + ","
        + "icon:" + Icon + ","
        + "itemType:" + ItemType + ","
        + "itemSubType:" + ItemSubType + ","
        + "stackAllowed:" + StackAllowed + ","
        + "maxStackCount:" + MaxStackCount + ","
        + "weight:" + Weight + ","
        + "price:" + Price + ","
        + "priceBuy:" + PriceBuy + ","
        + "}";
    }
}

public class TbItem
{
    private readonly Dictionary<int, Item> _dataMap;
    private readonly List<Item> _dataList;
    
    public TbItem(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Item>();
        _dataList = new List<Item>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Item _v;
            _v = Item.DeserializeItem(_ele);
            _dataList.Add(_v);
            // A repeated item id makes Dictionary.Add throw, which aborts loading the whole item
            // table.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Item> DataMap => _dataMap;
    public List<Item> DataList => _dataList;

    /// <summary>
    /// This uses the dictionary indexer, so an unknown key throws KeyNotFoundException;
    /// DataMap.TryGetValue avoids that.
    /// </summary>
    public Item Get(int key) => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

public sealed class ItemEffect : Luban.BeanBase
{
    public const int __ID__ = 709373023;

    public ItemEffect(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["title"].IsString) { throw new SerializationException(); } Title = (string)_buf["title"];
        if (!_buf["desc"].IsString) { throw new SerializationException(); } Desc = (string)_buf["desc"];
        if (!_buf["buff_icon"].IsString) { throw new SerializationException(); } BuffIcon = (string)_buf["buff_icon"];
        // The number is cast to FunctionType without any check that it names a defined member.
        if (!_buf["function_type"].IsNumber) { throw new SerializationException(); } FunctionType = (FunctionType)_buf["function_type"].AsInt;
        // function_value is kept as a raw string, and nothing here interprets it according to
        // FunctionType.
        if (!_buf["function_value"].IsString) { throw new SerializationException(); } FunctionValue = (string)_buf["function_value"];
        if (!_buf["expend_each"].IsNumber) { throw new SerializationException(); } ExpendEach = (int)_buf["expend_each"];
        // need_choose_pet and use_in_battle must both be JSON booleans.
        if (!_buf["need_choose_pet"].IsBoolean) { throw new SerializationException(); } NeedChoosePet = (bool)_buf["need_choose_pet"];
        if (!_buf["use_in_battle"].IsBoolean) { throw new SerializationException(); } UseInBattle = (bool)_buf["use_in_battle"];
    }

    public readonly int Id;
    public readonly string Title;
    public readonly string Desc;
    public readonly string BuffIcon;
    public readonly FunctionType FunctionType;
    public readonly string FunctionValue;
    public readonly int ExpendEach;
    public readonly bool NeedChoosePet;
    public readonly bool UseInBattle;

   public static ItemEffect DeserializeItemEffect(SimpleJSON.JSONNode _buf)
   {
       return new ItemEffect(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "title:" + Title + ","
        + "desc:" + Desc + ","
        + "buffIcon:" + BuffIcon + ","
        + "functionType:" + FunctionType + ","
        + "functionValue:" + FunctionValue + ","
        + "expendEach:" + ExpendEach + ","
        + "needChoosePet:" + NeedChoosePet + ","
        + "useInBattle:" + UseInBattle + ","
        + "}";
    }
}

public class TbItemEffect
{
    private readonly Dictionary<int, ItemEffect> _dataMap;
    private readonly List<ItemEffect> _dataList;
    
    public TbItemEffect(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, ItemEffect>();
        _dataList = new List<ItemEffect>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            ItemEffect _v;
            _v = ItemEffect.DeserializeItemEffect(_ele);
            _dataList.Add(_v);
            // Item effects are keyed by their own id, so a repeated id throws during loading.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, ItemEffect> DataMap => _dataMap;
    public List<ItemEffect> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

public sealed class SizeConfig : Luban.BeanBase
{
    public const int __ID__ = 831877246;

    public SizeConfig(SimpleJSON.JSONNode _buf) 
    {
        // Integer JSON values pass IsNumber too, and are stored as float.
        if (!_buf["width"].IsNumber) { throw new SerializationException(); } Width = (float)_buf["width"];
        if (!_buf["height"].IsNumber) { throw new SerializationException(); } Height = (float)_buf["height"];
        if (!_buf["perfab_name"].IsString) { throw new SerializationException(); } PerfabName = (string)_buf["perfab_name"];
    }

    public readonly float Width;
    public readonly float Height;
    public readonly string PerfabName;

   public static SizeConfig DeserializeSizeConfig(SimpleJSON.JSONNode _buf)
   {
       return new SizeConfig(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "width:" + Width + ","
        + "height:" + Height + ","
        + "perfabName:" + PerfabName + ","
        + "}";
    }
}

public sealed class ProductionConfig : Luban.BeanBase
{
    public const int __ID__ = -390068490;

    public ProductionConfig(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["item_id"].IsNumber) { throw new SerializationException(); } ItemId = (int)_buf["item_id"];
        // rate is read as a float, and nothing here restricts its range.
        if (!_buf["rate"].IsNumber) { throw new SerializationException(); } Rate = (float)_buf["rate"];
    }

    public readonly int ItemId;
    public readonly float Rate;

   public static ProductionConfig DeserializeProductionConfig(SimpleJSON.JSONNode _buf)
   {
       return new ProductionConfig(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "itemId:" + ItemId + ","
        + "rate:" + Rate + ","
        + "}";
    }
}

public sealed class Decoration : Luban.BeanBase
{
    public const int __ID__ = -1687511413;

    public Decoration(SimpleJSON.JSONNode _buf) 
    {
        // Each size_configs and production_configs element must be a JSON object. An empty array
        // gives an empty list, not null.
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        { if(!_buf["size_configs"].IsArray) { throw new SerializationException(); } SizeConfigs = new List<SizeConfig>(_buf["size_configs"].Count); foreach(SimpleJSON.JSONNode __e0 in _buf["size_configs"].Children) { SizeConfig __v0;  if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = SizeConfig.DeserializeSizeConfig(__e0);  SizeConfigs.Add(__v0); }   }
        { if(!_buf["production_configs"].IsArray) { throw new SerializationException(); } ProductionConfigs = new List<ProductionConfig>(_buf["production_configs"].Count); foreach(SimpleJSON.JSONNode __e1 in _buf["production_configs"].Children) { ProductionConfig __v1;  if(!__e1.IsObject) { throw new SerializationException(); }  __v1 = ProductionConfig.DeserializeProductionConfig(__e1);  ProductionConfigs.Add(__v1); }   }
    }

    public readonly int Id;
    public readonly List<SizeConfig> SizeConfigs;
    public readonly List<ProductionConfig> ProductionConfigs;

   public static Decoration DeserializeDecoration(SimpleJSON.JSONNode _buf)
   {
       return new Decoration(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Forwards the call to each nested record. Both SizeConfig.ResolveRef and
        // ProductionConfig.ResolveRef are empty.
        foreach(var _e in SizeConfigs) { _e?.ResolveRef(tables); }
        foreach(var _e in ProductionConfigs) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "sizeConfigs:" + Luban.StringUtil.CollectionToString(SizeConfigs) + ","
        + "productionConfigs:" + Luban.StringUtil.CollectionToString(ProductionConfigs) + ","
        + "}";
    }
}

/// <summary>
/// The row list is private and has no accessor, so outside code reaches decorations only through
/// DataMap.
/// </summary>
public class TbItemDecoration
{
    private readonly Dictionary<int, Decoration> _dataMap;
    private readonly List<Decoration> _dataList;
    
    public TbItemDecoration(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Decoration>();
        _dataList = new List<Decoration>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Decoration _v;
            _v = Decoration.DeserializeDecoration(_ele);
            _dataList.Add(_v);
            // A repeated decoration id throws, which aborts loading the table.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Decoration> DataMap => _dataMap;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
