// Stand-in for the Unity engine's 2D physics and rendering (UnityEngine): no simulation and no drawing,
// bodies that the code moves, colliders, and a ray test against boxes.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force,
		Impulse
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
		}

		public void MovePosition(Vector2 position)
		{
			transform.position = new Vector3(position.x, position.y, transform.position.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>Set by the host, as the camera would.</summary>
		public bool isVisible;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color;
	}

	public class Collider2D : Behaviour
	{
	}

	public class CapsuleCollider2D : Collider2D
	{
	}

	/// <summary>A box centred on its object.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		/// <summary>How far along the ray (a unit direction) it enters the box, or null when it misses.</summary>
		internal float? Raycast(Vector2 origin, Vector2 direction, float distance)
		{
			float near = 0, far = distance;
			float[] from = { origin.x, origin.y }, along = { direction.x, direction.y };
			float[] centre = { transform.position.x, transform.position.y }, half = { size.x / 2, size.y / 2 };
			for (int axis = 0; axis < 2; axis++)
			{
				if (along[axis] == 0)
				{
					if (Math.Abs(from[axis] - centre[axis]) > half[axis])
					{
						return null;
					}
					continue;
				}
				float enter = (centre[axis] - half[axis] - from[axis]) / along[axis];
				float exit = (centre[axis] + half[axis] - from[axis]) / along[axis];
				near = Math.Max(near, Math.Min(enter, exit));
				far = Math.Min(far, Math.Max(enter, exit));
			}
			return near <= far ? near : null;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
	}

	public static class Physics2D
	{
		/// <summary>Tests the ray against the enabled boxes of active objects on the mask's layers, nearest first.</summary>
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			direction = direction * (1 / direction.magnitude);
			var hits = Object.FindObjectsOfType<BoxCollider2D>()
				.Where(box => box.enabled && (layerMask & 1 << box.gameObject.layer) != 0)
				.Select(box => (box, at: box.Raycast(origin, direction, distance)))
				.Where(hit => hit.at != null)
				.OrderBy(hit => hit.at)
				.Take(results.Length)
				.ToArray();
			for (int i = 0; i < hits.Length; i++)
			{
				results[i] = new RaycastHit2D { collider = hits[i].box, point = origin + direction * hits[i].at.Value };
			}
			return hits.Length;
		}
	}
}
