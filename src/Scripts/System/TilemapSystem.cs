/*
 * Keeps a sparse in-memory map from grid cells to per-layer tile records, along with rule-tile
 * assets and per-tile-name string lists read from the config table. OnInit runs once to load the
 * rule tiles and fill the three name-keyed dictionaries. Init clears the cell map and rebuilds it
 * from a TileMapConfig asset, then adds four fixed entries. AddBaseTileData and RemoveBaseTileData
 * are the write path, and each change they make sends a TileMapDataUpdateEvent (Type 0 for insert
 * or update, 1 for remove) so listeners can mirror it. The getters, max-layer query and neighbour
 * query all read the same dictionary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QFramework;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Torvibex
{
    public class TilemapSystem : AbstractSystem
    {
        /// <summary>
        /// Cell (x, y) to its tile records, one per layer index. RemoveBaseTileData drops a key
        /// once its list empties, so a present key normally means at least one record.
        /// </summary>
        public Dictionary<(int, int), List<TileData>> mBaseTileDataDic = new();
        /// <summary>
        /// Rule tile assets keyed by the ConfigModel base tile names, filled only in OnInit.
        /// </summary>
        public Dictionary<string, RuleTile> mBaseRuleTileDic = new();
        /// <summary>
        /// This map and the two below are keyed by each TbTile row's Name; Dictionary.Add throws if
        /// the table has two rows with the same Name.
        /// </summary>
        public Dictionary<string, string> mWhitelistOfSetPavageTiles = new();
        public Dictionary<string, string> mEdgeTileLists = new();
        public Dictionary<string, string> mHighlandTileLists = new();
        protected override void OnInit()
        {
            var resLoader = ResLoader.Allocate();
            resLoader.LoadSync<GameObject>("Tunnels_D");
            // Add throws ArgumentException if two of these BaseTileName constants are equal.
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Water,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Water));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Ground,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Ground));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Highland,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Highland));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_SecondHighland,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_SecondHighland));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Tunnel,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Tunnel));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Pavage,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Pavage));
            mBaseRuleTileDic.Add(ConfigModel.BaseTileName_Soil,
                resLoader.LoadSync<RuleTile>(ConfigModel.BaseTileName_Soil));

            foreach (var VARIABLE in this.GetModel<ConfigModel>().GetTable().TbTile.DataList)
            {
                mWhitelistOfSetPavageTiles.Add(VARIABLE.Name, VARIABLE.TileWhiteList);
            }

            foreach (var VARIABLE in this.GetModel<ConfigModel>().GetTable().TbTile.DataList)
            {
                mEdgeTileLists.Add(VARIABLE.Name, VARIABLE.EdgeTileList);
            }

            foreach (var VARIABLE in this.GetModel<ConfigModel>().GetTable().TbTile.DataList)
            {
                mHighlandTileLists.Add(VARIABLE.Name, VARIABLE.HighlandTileList);
            }
        }

        public void Init()
        {
            // Clearing first makes a repeated Init replace the layout rather than merge into it;
            // no remove events are sent for the cleared cells.
            mBaseTileDataDic.Clear();
            LoaddefaultCustomMapData();
        }

        public void LoaddefaultCustomMapData()
        {
            var tileMap = ResLoader.Allocate().LoadSync<ScriptableObject>("ZeroTileMap") as TileMapConfig;

            Vector3Int pos = new Vector3Int();
            // Each entry goes through AddBaseTileData, so every cell also sends an update event,
            // and its tile name is turned into a config ID by GetTileConfigID.
            for (int i = 0; i < tileMap.entries.Count; i++)
            {
                pos.x = tileMap.entries[i].PositionX;
                pos.y = tileMap.entries[i].PositionY;
                AddBaseTileData(tileMap.entries[i].LayerIndex, GetTileConfigID(tileMap.entries[i].TileName), tileMap.entries[i].PositionX, tileMap.entries[i].PositionY, out var _);
            }

            // Runs after the asset layout, so these four layer-4 cells, (12,0), (12,-1), (13,0)
            // and (13,-1), get config ID 10006 and replace any layer-4 record the asset placed
            // there.
            this.GetSystem<TilemapSystem>().AddBaseTileData(4, 10006, 12, 0, out var _);
            this.GetSystem<TilemapSystem>().AddBaseTileData(4, 10006, 12, -1, out var _);
            this.GetSystem<TilemapSystem>().AddBaseTileData(4, 10006, 13, 0, out var _);
            this.GetSystem<TilemapSystem>().AddBaseTileData(4, 10006, 13, -1, out var _);
        }

        private string GetTileID()
        {
            // Only layer-4 records get one of these IDs; see AddBaseTileData.
            return this.GetUtility<GuidUtility>().GetGuid(ConfigModel.GuidTitle_Tile);
        }

        /// <summary>
        /// data stays null when the cell is absent or has no record for layerIndex.
        /// </summary>
        public void GetBaseTileData(int layerIndex,int posX, int posY, out TileData data)
        {
            data = null;
            if (!mBaseTileDataDic.ContainsKey((posX,posY)))
            {
                return;
            }

            int temp = mBaseTileDataDic[(posX, posY)].FindIndex(i => i.LayerIndex == layerIndex);
            if (temp == -1)
            {
                return;
            }

            data = mBaseTileDataDic[(posX, posY)][temp];
        }

        /// <summary>
        /// Upserts by (cell, layer). Calling (4, 10006, 12, 0) twice creates a record with a fresh
        /// GUID the first time and rewrites that record's fields the second time while its ID stays
        /// the same. Both calls send an event.
        /// </summary>
        public void AddBaseTileData(int layerIndex, int tileID, int posX, int posY, out TileData data)
        {
            data = null;
            if (!mBaseTileDataDic.ContainsKey((posX, posY)))
            {
                mBaseTileDataDic.Add((posX, posY), new List<TileData>());
            }

            int temp = mBaseTileDataDic[(posX, posY)].FindIndex(i => i.LayerIndex == layerIndex);
            if (temp != -1)
            {
                mBaseTileDataDic[(posX, posY)][temp].LayerIndex = layerIndex;
                mBaseTileDataDic[(posX, posY)][temp].TileID = tileID;
                mBaseTileDataDic[(posX, posY)][temp].PositionX = posX;
                mBaseTileDataDic[(posX, posY)][temp].PositionY = posY;
                data = mBaseTileDataDic[(posX, posY)][temp];
            }
            else
            {
                // Only new layer-4 records get a GUID ID; records on other layers get an empty
                // string.
                data = new TileData()
                {
                    ID = layerIndex == 4 ? GetTileID() : "",
                    LayerIndex = layerIndex,
                    TileID = tileID,
                    PositionX = posX,
                    PositionY = posY,
                };
                mBaseTileDataDic[(posX, posY)].Add(data);
            }

            // Sent on both the insert path and the update path, always with Type 0.
            TypeEventSystem.Global.Send<TileMapDataUpdateEvent>(new TileMapDataUpdateEvent()
            {
                Type = 0,
                LayerIndex = layerIndex,
                TileID = tileID,
                PosX = posX,
                PosY = posY
            });
        }

        /// <summary>
        /// Does nothing and sends no event when the cell or the layer is missing.
        /// </summary>
        public void RemoveBaseTileData(int layerIndex, int posX, int posY)
        {
            if(!mBaseTileDataDic.ContainsKey((posX, posY)))
            {
                return;
            }

            int temp = mBaseTileDataDic[(posX, posY)].FindIndex(i => i.LayerIndex == layerIndex);
            if (temp == -1)
            {
                return;
            }
            mBaseTileDataDic[(posX, posY)].RemoveAt(temp);
            // Removing an empty list keeps ContainsKey meaningful for GetPositionMaxLayer and
            // GetNearbyTileData.
            if (mBaseTileDataDic[(posX, posY)].Count == 0)
            {
                mBaseTileDataDic.Remove((posX, posY));
            }
            // TileID is left at its default because a remove carries no tile.
            TypeEventSystem.Global.Send<TileMapDataUpdateEvent>(new TileMapDataUpdateEvent()
            {
                Type = 1,
                LayerIndex = layerIndex,
                PosX = posX,
                PosY = posY
            });
        }

        /// <summary>
        /// Starts at 0, so an empty cell returns 0, and so does a cell whose layers are all below
        /// 0. Layers {1, 4} return 4.
        /// </summary>
        public int GetPositionMaxLayer(int posX, int posY)
        {
            if (!mBaseTileDataDic.ContainsKey((posX, posY)))
            {
                return 0;
            }

            int maxLayer = 0;
            foreach (var VARIABLE in mBaseTileDataDic[(posX, posY)])
            {
                if (VARIABLE.LayerIndex > maxLayer)
                {
                    maxLayer = VARIABLE.LayerIndex;
                }
            }

            return maxLayer;
        }

        public int GetTileConfigID(string tileName)
        {
            // Uses the first TbTile row whose Name matches tileName.
            return this.GetModel<ConfigModel>().GetTable().TbTile.DataList.Find((data => data.Name == tileName)).Id;
        }

        /// <summary>
        /// Checks the eight surrounding cells: the row above from left to right, then left and
        /// right, then the row below. Missing cells are skipped, so the list holds 0 to 8 items,
        /// and an index does not map to a fixed direction.
        /// </summary>
        public void GetNearbyTileData(int posX, int posY,
            out List<TileData> tileDatas)
        {
            tileDatas = new List<TileData>();
            List<(int, int)> checkTile = new List<(int, int)>();
            checkTile.Add((posX - 1, posY + 1));
            checkTile.Add((posX, posY + 1));
            checkTile.Add((posX + 1, posY + 1));
            checkTile.Add((posX - 1, posY));
            checkTile.Add((posX + 1, posY));
            checkTile.Add((posX - 1, posY - 1));
            checkTile.Add((posX, posY - 1));
            checkTile.Add((posX + 1, posY - 1));
            foreach (var pos in checkTile)
            {
                if (mBaseTileDataDic.ContainsKey((pos.Item1, pos.Item2)))
                {
                    // Takes the neighbour's record on its highest layer. If every layer there is
                    // below 0, the max is 0, nothing matches, and Find adds null.
                    var data = mBaseTileDataDic[(pos.Item1, pos.Item2)].Find(
                        d => d.LayerIndex == GetPositionMaxLayer(pos.Item1, pos.Item2));
                    tileDatas.Add(data);
                }
            }
        }
    }
}
