using UnityEngine;

/// <summary>Lets a character climb the walls it reaches; the physics (the host) tells it of the wall.</summary>
public class Climber : MonoBehaviour
{
	/// <summary>The wall being climbed, if any.</summary>
	public Transform Wall;

	public void Enable(bool enable)
	{
		enabled = enable;
	}

	public void ResetState()
	{
		Wall = null;
	}
}
