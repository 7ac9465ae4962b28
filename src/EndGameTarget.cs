using UnityEngine;

/// <summary>A character whose death counts toward the end of the level.</summary>
public class EndGameTarget : MonoBehaviour
{
	public bool Killed { get; private set; }

	public void KillTarget()
	{
		Killed = true;
	}
}
