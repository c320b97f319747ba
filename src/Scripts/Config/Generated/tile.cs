/*
 * Loads tile definitions from a JSON array. TbTile turns each object into a Tile, keeps the tiles
 * in file order and indexes them by Id. The three list fields arrive as single strings and are
 * stored without being split.
 */
#pragma warning disable 1591
using Luban;
using System.Collections.Generic;
using SimpleJSON;


namespace cfg.tile
{

public sealed class Tile : Luban.BeanBase
{
    public const int __ID__ = -897046002;

    public Tile(SimpleJSON.JSONNode _buf) 
    {
        if (!_buf["id"].IsNumber) { throw new SerializationException(); } Id = (int)_buf["id"];
        if (!_buf["name"].IsString) { throw new SerializationException(); } Name = (string)_buf["name"];
        // Only the JSON type is checked here. The text of this field and the next two is stored
        // exactly as given, including an empty string.
        if (!_buf["tile_white_list"].IsString) { throw new SerializationException(); } TileWhiteList = (string)_buf["tile_white_list"];
        if (!_buf["edge_tile_list"].IsString) { throw new SerializationException(); } EdgeTileList = (string)_buf["edge_tile_list"];
        if (!_buf["highland_tile_list"].IsString) { throw new SerializationException(); } HighlandTileList = (string)_buf["highland_tile_list"];
    }

    public readonly int Id;
    public readonly string Name;
    public readonly string TileWhiteList;
    public readonly string EdgeTileList;
    public readonly string HighlandTileList;

   public static Tile DeserializeTile(SimpleJSON.JSONNode _buf)
   {
       return new Tile(_buf);
   }

    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "name:" + Name + ","
        + "tileWhiteList:" + TileWhiteList + ","
        + "edgeTileList:" + EdgeTileList + ","
        + "highlandTileList:" + HighlandTileList + ","
        + "}";
    }
}

public class TbTile
{
    private readonly Dictionary<int, Tile> _dataMap;
    private readonly List<Tile> _dataList;
    
    public TbTile(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new Dictionary<int, Tile>();
        _dataList = new List<Tile>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.Tag != SimpleJSON.JSONNodeType.Object) { throw new SerializationException(); }
            Tile _v;
            _v = Tile.DeserializeTile(_ele);
            _dataList.Add(_v);
            // A repeated Id throws ArgumentException here, after the tile was already appended to
            // the list, so the table load fails.
            _dataMap.Add(_v.Id, _v);
        }
    }

    /// <summary>
    /// Only the list is exposed, so a lookup by Id has to scan it.
    /// </summary>
    public List<Tile> DataList => _dataList;

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
