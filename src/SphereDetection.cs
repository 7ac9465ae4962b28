using UnityEngine;

/// <summary>A detection sphere of Radius around its object.</summary>
public class SphereDetection : MonoBehaviour
{
	public float Radius;
}
