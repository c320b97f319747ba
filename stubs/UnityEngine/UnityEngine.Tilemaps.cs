// Stand-in for UnityEngine.Tilemaps and the 2D Tilemap Extras RuleTile: a tilemap is a dictionary of 1-unit cells holding blank tile assets, written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
	public class TileBase : ScriptableObject { }

	public class Tilemap : Behaviour
	{
		private readonly Dictionary<Vector3Int, TileBase> mTiles = new Dictionary<Vector3Int, TileBase>();

		public void SetTile(Vector3Int position, TileBase tile)
		{
			if (tile == null) mTiles.Remove(position);
			else mTiles[position] = tile;
		}

		public TileBase GetTile(Vector3Int position) => mTiles.TryGetValue(position, out var tile) ? tile : null;
		public bool HasTile(Vector3Int position) => mTiles.ContainsKey(position);
		public void ClearAllTiles() { mTiles.Clear(); }
		public Vector3Int WorldToCell(Vector3 position) => Vector3Int.FloorToInt(position - transform.position);
	}
}

namespace UnityEngine
{
	public class RuleTile : Tilemaps.TileBase { }
}
