using System;

/// <summary>
/// A member (or component) that the level editor shows and the level sets by its label; a null label
/// stands for the member's name. The flags are the editor's display options.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
public class SerializeInEditorAttribute : Attribute
{
	public SerializeInEditorAttribute(string label, bool visible = true, bool readOnly = false, bool advanced = false)
	{
		Label = label;
	}

	public string Label { get; }
}

/// <summary>A method that a Trigger's signal may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SignalReceiverAttribute : Attribute
{
}

/// <summary>Lets the editor pick a component or an asset; AssetTypeFilter narrows the assets it offers.</summary>
public class ComponentSelectorAttribute : Attribute
{
	public enum AssetTypeFilter
	{
		All,
		Prefabs
	}
}
