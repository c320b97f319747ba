/*
 * Declares two plain data types: the event raised when tile map data changes, which ScoreSystem
 * filters by Type and TileID, and a record of one placed tile.
 */
using System;
using Luban;
using QFramework;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Torvibex
{
    public class TileMapDataUpdateEvent
    {
        public int Type;
        public int LayerIndex;
        public int TileID;
        public int PosX;
        public int PosY;
    }


    public class TileData
    {
        public string ID;
        public int LayerIndex;
        public int TileID;
        public int PositionX;
        public int PositionY;
        public Vector2 GetPositon()
        {
            return new Vector2(PositionX, PositionY);
        }
    }

}
