using UnityEngine;

/// <summary>An asset whose prefab the game spawns from the pool.</summary>
public class SpawnableAsset : ScriptableObject
{
	public Transform Prefab;

	/// <summary>Spawns the prefab at the parent, plus offset.</summary>
	public GameObject CreateGameObject(Transform parent, Vector3 offset = default)
	{
		Transform instance = ComponentSingleton<GamePoolManager>.Instance.Spawn(Prefab, parent);
		instance.position = parent.position + offset;
		return instance.gameObject;
	}
}

public class ExplosionAsset : SpawnableAsset
{
	public float DamageRadius = 2;
}

public class ScreamAsset : SpawnableAsset
{
	public float ScreamDuration = 2;
	public Vector3 OriginOffset;
	public Transform Effect;

	/// <summary>Spawns the effect at the position.</summary>
	public void PlayEffect(Vector3 position)
	{
		ComponentSingleton<GamePoolManager>.Instance.Spawn(Effect).position = position;
	}
}

public class SpitProjectile : ScriptableObject
{
	public Transform Prefab;
	public Transform SpitMenuPrefab;

	/// <summary>Spawns the projectile at the origin, facing the origin's way.</summary>
	public void LaunchProjectile(Transform origin)
	{
		Transform projectile = ComponentSingleton<GamePoolManager>.Instance.Spawn(Prefab);
		projectile.position = origin.position;
		projectile.forward = origin.forward;
	}
}

/// <summary>The asset that the zombies of a kind share.</summary>
public class ZombieAsset : ScriptableObject
{
}

/// <summary>A human's voice.</summary>
public class Voice : ScriptableObject
{
}
