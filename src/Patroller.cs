using UnityEngine;

/// <summary>A character's patrol: its voice, and whether it is teleporting between patrol points.</summary>
public class Patroller : MonoBehaviour
{
	public bool IsTeleporting;
	public Voice Voice;
}
