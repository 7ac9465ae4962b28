using UnityEngine;

/// <summary>The game-wide component of type T, made on an object of its own on first use.</summary>
public static class ComponentSingleton<T> where T : Component
{
	private static T instance;

	public static T Instance => instance ?? (instance = new GameObject(typeof(T).Name).AddComponent<T>());
}
