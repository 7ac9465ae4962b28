using UnityEngine;

namespace TileSystem
{
}

/// <summary>The user flags the game gives its tiles.</summary>
public static class Tile
{
	public static class UserFlag
	{
		public const int Destructible = 1;
	}
}

/// <summary>The game: holds the level's gameplay tiles.</summary>
public class GameManager : MonoBehaviour
{
	public Rotorz.Tile.TileSystem GameplayTiles;

	public static GameManager Instance => ComponentSingleton<GameManager>.Instance;
}
