using UnityEngine;

/// <summary>A detection box of Size at Origin plus Offset; obstacles are checked from CheckObstaclesOrigin.</summary>
public class BoxDetection : MonoBehaviour
{
	public Transform Origin;
	public Transform CheckObstaclesOrigin;
	public Vector3 Offset;
	public Vector2 Size;
}
