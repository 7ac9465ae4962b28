using UnityEngine;

public enum Layer
{
	Human = 8,
	WorldEnemy = 9,
	IgnoreCharacters = 10
}

public static class LayerExtensions
{
	public static int ToLayer(this Layer layer) => (int)layer;
	public static LayerMask AddLayer(this LayerMask mask, int layer) => mask | 1 << layer;
	public static LayerMask RemoveLayer(this LayerMask mask, int layer) => mask & ~(1 << layer);
}

public static class ComponentExtensions
{
	public static bool GetComponent<T>(this Component self, out T component) where T : class
	{
		component = self.GetComponent<T>();
		return component != null;
	}

	public static void SetActive(this Component self, bool active)
	{
		self.gameObject.SetActive(active);
	}
}

public static class Vectors
{
	public static Vector3 Invert(this Vector3 vector) => vector * -1;
}

public static class DetectionHelper
{
	/// <summary>The shared buffer of the Physics2D casts.</summary>
	public static readonly RaycastHit2D[] CastCheck = new RaycastHit2D[8];

	/// <summary>
	/// Whether the target is within range of the origin with nothing on blockingView between them;
	/// horizontalOnly measures along x alone, includeZBounds counts the depth (z) too.
	/// </summary>
	public static bool ObjectInRange(Vector3 origin, Transform target, float range, LayerMask blockingView = default, bool horizontalOnly = false, bool includeZBounds = false)
	{
		Vector3 offset = target.position - origin;
		offset.y = horizontalOnly ? 0 : offset.y;
		offset.z = includeZBounds ? offset.z : 0;
		float distance = Vector3.Distance(offset, default);
		return distance <= range && (blockingView == 0 || Physics2D.RaycastNonAlloc(origin, offset, CastCheck, distance, blockingView) == 0);
	}
}
