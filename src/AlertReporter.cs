using UnityEngine;

/// <summary>Reports what alerts a human to the humans around it, while active.</summary>
public class AlertReporter : MonoBehaviour
{
	public bool IsActive = true;
}
