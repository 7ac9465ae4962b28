/*
 * Keeps a character's tags as bit flags on a Tags component; the extensions read them through any
 * component, giving None when the object has no Tags, and test or clear them.
 */
using System;
using UnityEngine;

[Flags]
public enum Tag
{
	None = 0,
	Human = 1,
	Zombie = 2,
	Breakable = 4,
	CannotAttack = 8,
	IgnoreAttack = 16,
	StaticCharacter = 32,
	Vip = 64
}

public class Tags : MonoBehaviour
{
	public Tag Values;

	public void AddTags(Tag tags)
	{
		Values |= tags;
	}

	public void RemoveTags(Tag tags)
	{
		// Clears only the given bits: Values 6 (Zombie and Breakable) less Breakable leaves 2.
		Values &= ~tags;
	}
}

public static class TagsExtensions
{
	public static Tag GetTags(this Component component)
	{
		Tags tags = component.GetComponent<Tags>();
		return tags == null ? Tag.None : tags.Values;
	}

	public static bool HasAny(this Tag tags, Tag other) => (tags & other) != 0;
	public static bool HasAnyTags(this GameObject gameObject, Tag tags) => gameObject.transform.GetTags().HasAny(tags);

	public static void RemoveTags(this GameObject gameObject, Tag tags)
	{
		gameObject.GetComponent<Tags>().RemoveTags(tags);
	}
}
