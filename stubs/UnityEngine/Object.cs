// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, MonoBehaviour):
// a scene of objects and components, run by PlayerLoop, with Unity's messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Object overrides == so that a destroyed object equals null, but this one does not,
	/// so a reference to a destroyed object stays non-null.
	/// </summary>
	public class Object
	{
		private string objectName = string.Empty;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = source.CloneTree(null, map);
			copy.name = source.name + "(Clone)";
			foreach (Object made in map.Values)
			{
				if (made is Component component)
				{
					RemapFields(component, map);
				}
			}
			PlayerLoop.AwakeTree(copy);
			return (T)map[original];
		}

		internal Object CloneMembers()
		{
			// This is a memberwise copy: every field keeps its value, private ones included, and a
			// list or other non-Unity reference stays shared with the original, while Unity's
			// Instantiate copies only serialized fields and gives the copy its own collections.
			return (Object)MemberwiseClone();
		}

		// References into the copied tree point into the copy; every UnityEvent is a new event.
		private static void RemapFields(Component component, Dictionary<Object, Object> map)
		{
			for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(component);
					if (value is Object reference && map.TryGetValue(reference, out Object mapped))
					{
						field.SetValue(component, mapped);
					}
					else if (value is UnityEventBase)
					{
						field.SetValue(component, Activator.CreateInstance(value.GetType()));
					}
				}
			}
		}

		/// <summary>
		/// The destruction takes effect at once, while Unity delays it until after the current
		/// frame's update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject gameObject)
			{
				gameObject.DestroyTree();
			}
			else if (obj is Component component)
			{
				component.gameObject.RemoveComponent(component);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return PlayerLoop.AllComponents().OfType<T>().FirstOrDefault(c => ((Component)(object)c).gameObject.activeInHierarchy);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;

		public Transform transform { get; private set; }

		/// <summary>
		/// Every object made this way gets a RectTransform here, while Unity gives it a plain
		/// Transform.
		/// </summary>
		public GameObject(string name) : this(name, new RectTransform())
		{
		}

		private GameObject(string name, Transform transform)
		{
			this.name = name;
			this.transform = transform;
			transform.gameObject = this;
			components.Add(transform);
			PlayerLoop.Register(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			active = value;
			if (value)
			{
				PlayerLoop.AwakeTree(this);
			}
			else
			{
				foreach (MonoBehaviour behaviour in GetComponentsInTree<MonoBehaviour>())
				{
					behaviour.StopAllCoroutines();
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			if (typeof(Transform).IsAssignableFrom(typeof(T)))
			{
				return (T)(Component)transform;
			}
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			if (activeInHierarchy)
			{
				PlayerLoop.Awake(component);
			}
			return component;
		}

		internal void RemoveComponent(Component component)
		{
			if (components.Remove(component))
			{
				component.destroyed = true;
				PlayerLoop.Destroyed(component);
			}
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
			{
				return default(T);
			}
			T own = GetComponent<T>();
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in transform.children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Components of this object and all below it, inactive ones included, depth first.
		/// </summary>
		internal IEnumerable<T> GetComponentsInTree<T>()
		{
			foreach (T own in components.OfType<T>().ToList())
			{
				yield return own;
			}
			foreach (Transform child in transform.children.ToList())
			{
				foreach (T found in child.gameObject.GetComponentsInTree<T>())
				{
					yield return found;
				}
			}
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in components.ToList())
			{
				PlayerLoop.Invoke(component, methodName, value);
			}
		}

		internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
		{
			var transformCopy = (Transform)transform.CloneMembers();
			transformCopy.children = new List<Transform>();
			transformCopy.parent = null;
			var copy = new GameObject(name, transformCopy);
			copy.active = active;
			map[this] = copy;
			map[transform] = transformCopy;
			if (parent != null)
			{
				transformCopy.SetParent(parent, false);
			}
			foreach (Component component in components)
			{
				if (component == transform)
				{
					continue;
				}
				var componentCopy = (Component)component.CloneMembers();
				componentCopy.gameObject = copy;
				if (componentCopy is MonoBehaviour behaviour)
				{
					behaviour.ResetLifecycle();
				}
				copy.components.Add(componentCopy);
				map[component] = componentCopy;
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.CloneTree(transformCopy, map);
			}
			return copy;
		}

		internal void DestroyTree()
		{
			if (destroyed)
			{
				return;
			}
			foreach (Transform child in transform.children.ToList())
			{
				child.gameObject.DestroyTree();
			}
			destroyed = true;
			foreach (Component component in components)
			{
				component.destroyed = true;
				PlayerLoop.Destroyed(component);
			}
			if (transform.parent != null)
			{
				transform.parent.children.Remove(transform);
			}
			PlayerLoop.Unregister(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so changing it calls no OnEnable or OnDisable, which Unity's
		/// enabled property does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal List<Coroutine> coroutines = new List<Coroutine>();

		internal void ResetLifecycle()
		{
			awoken = false;
			started = false;
			coroutines = new List<Coroutine>();
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return PlayerLoop.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in coroutines)
			{
				coroutine.stopped = true;
			}
			coroutines.Clear();
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingOn;
		internal int resumeFrame;
		internal bool done;
		internal bool stopped;
	}
}
