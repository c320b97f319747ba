/*
 * Loads tool definitions from a JSON array into immutable Tool objects, which TbTool lists in file
 * order and indexes by Id. Each tool carries a work speed, per-second stamina and durability
 * figures, a starting durability and an animation name. Every number is type-checked, and the type
 * code is cast to ToolType.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.tool
{

public sealed class Tool : Luban.BeanBase
{
    public const int __ID__ = -462164914;

    public Tool(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        // Any integer is accepted for the type, and a value outside ToolType's members is kept as
        // an undefined enum value.
        if (!_buf["type"].IsNumber) { throw new SerializationException(); } Type = (ToolType)_buf["type"].AsInt;
        // Float fields accept any JSON number, integers too, so a value of 2 is read as 2.0.
        if (!_buf["work_speed"].IsNumber) { throw new SerializationException(); } WorkSpeed = (float)_buf["work_speed"];
        if (!_buf["expend_stamina_per_second"].IsNumber) { throw new SerializationException(); } ExpendStaminaPerSecond = (float)_buf["expend_stamina_per_second"];
        if (!_buf["expend_durability_per_second"].IsNumber) { throw new SerializationException(); } ExpendDurabilityPerSecond = (float)_buf["expend_durability_per_second"];
        if (!_buf["durability"].IsNumber) { throw new SerializationException(); } Durability = (float)_buf["durability"];
        if (!_buf["work_animation_name"].IsString) { throw new SerializationException(); } WorkAnimationName = (string)_buf["work_animation_name"];
    }

    public readonly int Id;
    public readonly ToolType Type;
    public readonly float WorkSpeed;
    public readonly float ExpendStaminaPerSecond;
    public readonly float ExpendDurabilityPerSecond;
    public readonly float Durability;
    public readonly string WorkAnimationName;

   public static Tool DeserializeTool(SimpleJSON.JSONNode _buf)
   {
       return new Tool(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // The floats are concatenated with the current culture's formatting, so the decimal
        // separator may come out as a comma.
        return "{ "
        + "id:" + Id + ","
        + "type:" + Type + ","
        + "workSpeed:" + WorkSpeed + ","
        + "expendStaminaPerSecond:" + ExpendStaminaPerSecond + ","
        + "expendDurabilityPerSecond:" + ExpendDurabilityPerSecond + ","
        + "durability:" + Durability + ","
        + "workAnimationName:" + WorkAnimationName + ","
        + "}";
    }
}

public class TbTool
{
    private readonly Dictionary<int, Tool> _dataMap;
    private readonly List<Tool> _dataList;
    
    public TbTool(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Tool>();
        _dataList = new List<Tool>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Tool _v;
            _v = Tool.DeserializeTool(_ele);
            _dataList.Add(_v);
            // A duplicate Id makes Dictionary.Add throw ArgumentException, which stops the whole
            // table load.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Tool> DataMap => _dataMap;
    public List<Tool> DataList => _dataList;

    /// <summary>
    /// Forwards to each tool, and Tool.ResolveRef is empty, so nothing happens beyond the loop.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
