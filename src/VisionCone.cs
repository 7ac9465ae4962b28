using UnityEngine;

/// <summary>A human's vision: a cone Distance long, aimed along Direction turned by DeviationAngle.</summary>
public class VisionCone : Vision
{
	public float Distance = 6;
	public float DeviationAngle;
	public Vector3 Direction = Vector3.right;

	public void ResetDeviatonAngle()
	{
		DeviationAngle = 0;
	}

	public void ResetDirection()
	{
		Direction = Vector3.right;
	}
}
