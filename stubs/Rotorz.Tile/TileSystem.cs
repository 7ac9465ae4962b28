// Stand-in for the Rotorz tile system (Rotorz.Tile): a grid of tiles with user flags, laid out from its
// object's position.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rotorz.Tile
{
	public record struct TileIndex(int row, int column);

	public class TileData
	{
		public bool Empty;
		public int UserFlags;

		public bool GetUserFlag(int flag)
		{
			return (UserFlags & 1 << flag) != 0;
		}
	}

	public class TileSystem : MonoBehaviour
	{
		public float CellSize = 1;
		private readonly Dictionary<TileIndex, TileData> tiles = new Dictionary<TileIndex, TileData>();

		public TileIndex ClosestTileIndexFromWorld(Vector3 worldPoint)
		{
			Vector3 local = worldPoint - transform.position;
			return new TileIndex((int)MathF.Round(local.y / CellSize), (int)MathF.Round(local.x / CellSize));
		}

		public TileData GetTileOrNull(TileIndex index)
		{
			return tiles.GetValueOrDefault(index);
		}

		public void SetTile(TileIndex index, TileData tile)
		{
			tiles[index] = tile;
		}
	}
}
