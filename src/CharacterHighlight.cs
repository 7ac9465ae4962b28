using UnityEngine;

/// <summary>The outline of a selected character.</summary>
public class CharacterHighlight : MonoBehaviour
{
}
