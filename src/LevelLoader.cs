using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts an object placed in the level: sets the [SerializeInEditor] members of its components from the
/// level's values by their labels (the member's name when it has none), then calls Initialize and
/// OnGameObjectDeserialized on them.
/// </summary>
public static class LevelLoader
{
	public static void Load(GameObject placed, IDictionary<string, object> values)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		BaseComponent[] components = placed.GetComponents<BaseComponent>();
		foreach (BaseComponent component in components)
		{
			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				foreach (MemberInfo member in type.GetMembers(flags))
				{
					SerializeInEditorAttribute editor = member.GetCustomAttribute<SerializeInEditorAttribute>();
					if (editor != null && values.TryGetValue(editor.Label ?? member.Name, out object value))
					{
						(member as PropertyInfo)?.SetValue(component, value);
						(member as FieldInfo)?.SetValue(component, value);
					}
				}
			}
		}
		foreach (BaseComponent component in components)
		{
			component.Initialize();
		}
		foreach (BaseComponent component in components)
		{
			component.OnGameObjectDeserialized();
		}
	}
}
