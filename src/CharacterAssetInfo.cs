using UnityEngine;

/// <summary>The asset a character was made from.</summary>
public class CharacterAssetInfo : MonoBehaviour
{
	public ScriptableObject Asset;
}
