using UnityEngine;

/// <summary>The game's sound; counts the zombies on screen that feed the ambient zombie sound.</summary>
public class GameSoundManager : MonoBehaviour
{
	public int AmbientZombies { get; private set; }

	public void AddZombieToAmbient()
	{
		AmbientZombies++;
	}

	public void RemoveZombieFromAmbient()
	{
		AmbientZombies--;
	}
}
