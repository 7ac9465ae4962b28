// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the messages the
// engine sends. There is no player loop: the host advances Time and sends the messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		/// <summary>Copies the original's object and its components (not its children), then wakes them.</summary>
		public static T Instantiate<T>(T original) where T : Component
		{
			GameObject source = original.gameObject;
			GameObject copy = new GameObject(source.name) { layer = source.layer };
			copy.transform.position = source.transform.position;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)component.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			foreach (Component clone in copy.components.ToList())
			{
				GameObject.Invoke(clone, "Awake", null);
			}
			return (T)copy.GetComponent(typeof(T));
		}

		/// <summary>The components of type T on the active objects.</summary>
		public static T[] FindObjectsOfType<T>()
		{
			return GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			All.Add(this);
			transform = (Transform)Attach(new Transform());
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds first what [RequireComponent] asks for and is missing, most derived type first, then wakes the component.</summary>
		public Component AddComponent(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (RequireComponent require in t.GetCustomAttributes<RequireComponent>(false))
				{
					foreach (Type required in require.types.Where(r => GetComponent(r) == null))
					{
						AddComponent(required);
					}
				}
			}
			Component component = Attach((Component)Activator.CreateInstance(type));
			Invoke(component, "Awake", null);
			return component;
		}

		private Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() where T : class => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		/// <summary>Looks on this object, then down its children, inactive ones included.</summary>
		public T GetComponentInChildren<T>() where T : class
		{
			return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
		}

		/// <summary>
		/// Calls the method of that name, public or private, most derived first, on every component of an
		/// active object. As the player loop would, Update and FixedUpdate reach only enabled behaviours.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (Component component in components.ToList())
			{
				if (!(component is Behaviour behaviour && !behaviour.enabled && methodName.EndsWith("Update")))
				{
					Invoke(component, methodName, value);
				}
			}
		}

		internal static void Invoke(Component component, string methodName, object value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = component.GetType(); type != null; type = type.BaseType)
			{
				MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
				if (method != null)
				{
					method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
					return;
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Nothing runs coroutines here, so there is none to stop.</summary>
		public void StopAllCoroutines()
		{
		}
	}

	public class ScriptableObject : Object
	{
	}

	/// <summary>Position follows the parent; a 2D character faces right, forward (0, 0, 1), or left, (0, 0, -1).</summary>
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 localPosition;

		public Vector3 forward { get; set; } = Vector3.forward;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		/// <summary>Facing left mirrors x (a half turn round the y axis).</summary>
		public Vector3 TransformDirection(Vector3 direction)
		{
			return forward.z < 0 ? new Vector3(-direction.x, direction.y, -direction.z) : direction;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] types;

		public RequireComponent(params Type[] types)
		{
			this.types = types;
		}
	}

	/// <summary>A marker here.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
