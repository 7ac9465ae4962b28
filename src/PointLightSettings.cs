using UnityEngine;

/// <summary>A character's glow: a point light spawned from the pool on it.</summary>
public class PointLightSettings : MonoBehaviour
{
	public Transform LightPrefab;

	public Transform SpawnedLight { get; private set; }

	public void SpawnLight()
	{
		SpawnedLight = ComponentSingleton<GamePoolManager>.Instance.Spawn(LightPrefab, transform);
	}
}
