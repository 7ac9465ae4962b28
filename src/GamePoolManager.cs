using System.Collections.Generic;
using UnityEngine;

namespace PoolSystem
{
}

/// <summary>
/// The game's pool. Spawn reuses a despawned instance of the prefab or makes one, and sends it
/// "OnSpawned"; Despawn sends "OnDespawned" and puts it away. An object placed in the level is pooled
/// as its own prefab.
/// </summary>
public class GamePoolManager : MonoBehaviour
{
	private readonly Dictionary<Transform, Transform> prefabs = new Dictionary<Transform, Transform>();
	private readonly List<Transform> despawned = new List<Transform>();

	public Transform Spawn(Transform prefab, Transform parent = null)
	{
		Transform instance = despawned.Find(pooled => prefabs[pooled] == prefab);
		if (instance == null)
		{
			instance = Instantiate(prefab);
			prefabs[instance] = prefab;
		}
		despawned.Remove(instance);
		instance.parent = parent;
		if (parent != null)
		{
			instance.position = parent.position;
		}
		instance.gameObject.SetActive(true);
		instance.gameObject.SendMessage("OnSpawned");
		return instance;
	}

	public void Despawn(Transform instance)
	{
		if (!prefabs.ContainsKey(instance))
		{
			prefabs[instance] = instance;
		}
		instance.gameObject.SendMessage("OnDespawned");
		instance.gameObject.SetActive(false);
		despawned.Add(instance);
	}
}
