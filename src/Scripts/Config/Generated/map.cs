/*
 * Loads map rows. Each Map row names a scene, a room and a UI map prefab, and gives the UI
 * content's default scale and position and its allowed scale range. Every field is type-checked
 * and the first mismatch throws SerializationException. TbMap parses the root node's children in
 * order into a list and an id map. ResolveRef exists only to follow the shared table pattern and
 * does nothing for these rows.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.map
{

public sealed class Map : Luban.BeanBase
{
    public const int __ID__ = 835562922;

    public Map(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        // scene_name, room_name and ui_map_prefab must all be JSON strings, and are stored
        // unchecked.
        if (!_buf["scene_name"].IsString) { throw new SerializationException(); } SceneName = (string)_buf["scene_name"];
        if (!_buf["room_name"].IsString) { throw new SerializationException(); } RoomName = (string)_buf["room_name"];
        if (!_buf["ui_map_prefab"].IsString) { throw new SerializationException(); } UiMapPrefab = (string)_buf["ui_map_prefab"];
        // The five content values are read as floats; integer JSON numbers pass IsNumber as well.
        if (!_buf["default_content_scale"].IsNumber) { throw new SerializationException(); } DefaultContentScale = (float)_buf["default_content_scale"];
        if (!_buf["default_content_position_x"].IsNumber) { throw new SerializationException(); } DefaultContentPositionX = (float)_buf["default_content_position_x"];
        if (!_buf["default_content_position_y"].IsNumber) { throw new SerializationException(); } DefaultContentPositionY = (float)_buf["default_content_position_y"];
        // Nothing checks that min_content_scale is at most max_content_scale, or that the default
        // scale lies between them.
        if (!_buf["min_content_scale"].IsNumber) { throw new SerializationException(); } MinContentScale = (float)_buf["min_content_scale"];
        if (!_buf["max_content_scale"].IsNumber) { throw new SerializationException(); } MaxContentScale = (float)_buf["max_content_scale"];
    }

    public readonly int Id;
    public readonly string SceneName;
    public readonly string RoomName;
    public readonly string UiMapPrefab;
    public readonly float DefaultContentScale;
    public readonly float DefaultContentPositionX;
    public readonly float DefaultContentPositionY;
    public readonly float MinContentScale;
    public readonly float MaxContentScale;

   public static Map DeserializeMap(SimpleJSON.JSONNode _buf)
   {
       return new Map(_buf);
   }

    public override int GetTypeId() => __ID__;

    /// <summary>
    /// This method is empty because a Map row holds no references to other tables.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "sceneName:" + SceneName + ","
        + "roomName:" + RoomName + ","
        + "uiMapPrefab:" + UiMapPrefab + ","
        + "defaultContentScale:" + DefaultContentScale + ","
        + "defaultContentPositionX:" + DefaultContentPositionX + ","
        + "defaultContentPositionY:" + DefaultContentPositionY + ","
        + "minContentScale:" + MinContentScale + ","
        + "maxContentScale:" + MaxContentScale + ","
        + "}";
    }
}

public class TbMap
{
    private readonly Dictionary<int, Map> _dataMap;
    private readonly List<Map> _dataList;
    
    public TbMap(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Map>();
        _dataList = new List<Map>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Map _v;
            _v = Map.DeserializeMap(_ele);
            _dataList.Add(_v);
            // A repeated map id makes Dictionary.Add throw, so each map id must be unique in the
            // file.
            _dataMap.Add(_v.Id, _v);
        }
    }

    public Dictionary<int, Map> DataMap => _dataMap;
    /// <summary>
    /// DataList keeps file order, while DataMap gives lookup by id.
    /// </summary>
    public List<Map> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
