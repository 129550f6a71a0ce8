// Stand-in for the Unity engine's player loop: the frame loop that a host (example/) runs.
// Each frame: Start for new behaviours, Update, then the coroutines that may resume.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static double lastFrame = -1;
		internal static int frame;

		/// <summary>
		/// Runs one frame of the scene.
		/// </summary>
		public static void RunFrame()
		{
			double now = clock.Elapsed.TotalSeconds;
			Time.deltaTime = lastFrame < 0 ? 0f : (float)(now - lastFrame);
			lastFrame = now;
			frame++;
			Input.BeginFrame();

			List<MonoBehaviour> behaviours = AllComponents().OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (IsRunning(behaviour) && !behaviour.started)
				{
					behaviour.started = true;
					Invoke(behaviour, "Start", null);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (IsRunning(behaviour) && behaviour.started)
				{
					Invoke(behaviour, "Update", null);
				}
			}
			foreach (Coroutine coroutine in coroutines.ToList())
			{
				if (!coroutine.stopped && !coroutine.owner.gameObject.activeInHierarchy)
				{
					coroutine.owner.StopAllCoroutines();
				}
				if (!coroutine.stopped && !coroutine.done && CanResume(coroutine))
				{
					Step(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done || c.stopped);
			Input.EndFrame();
		}

		/// <summary>
		/// Ends the program as closing the window would: OnDestroy for every object, then an empty scene.
		/// </summary>
		public static void Quit()
		{
			foreach (GameObject gameObject in objects.ToList())
			{
				if (gameObject.transform.parent == null)
				{
					gameObject.DestroyTree();
				}
			}
			Clear();
		}

		/// <summary>
		/// Drops the whole scene without any message, so a new one can be built in the same process.
		/// </summary>
		public static void Clear()
		{
			objects.Clear();
			coroutines.Clear();
			lastFrame = -1;
		}

		public static void PressKey(KeyCode key)
		{
			Input.Press(key);
		}

		public static IEnumerable<GameObject> RootObjects()
		{
			return objects.Where(o => o.transform.parent == null).ToList();
		}

		internal static IEnumerable<Component> AllComponents()
		{
			return objects.ToList().SelectMany(o => o.components.ToList());
		}

		internal static void Register(GameObject gameObject)
		{
			objects.Add(gameObject);
		}

		internal static void Unregister(GameObject gameObject)
		{
			objects.Remove(gameObject);
		}

		private static bool IsRunning(MonoBehaviour behaviour)
		{
			return !behaviour.destroyed && behaviour.enabled && behaviour.awoken && behaviour.gameObject.activeInHierarchy;
		}

		internal static void AwakeTree(GameObject root)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInTree<MonoBehaviour>())
			{
				if (behaviour.gameObject.activeInHierarchy)
				{
					Awake(behaviour);
				}
			}
		}

		internal static void Awake(Component component)
		{
			if (component is MonoBehaviour behaviour && !behaviour.awoken)
			{
				behaviour.awoken = true;
				Invoke(behaviour, "Awake", null);
			}
		}

		internal static void Destroyed(Component component)
		{
			if (component is MonoBehaviour behaviour)
			{
				behaviour.StopAllCoroutines();
				if (behaviour.awoken)
				{
					Invoke(behaviour, "OnDestroy", null);
				}
			}
		}

		/// <summary>
		/// Calls a message by name on a component, of any visibility and from its base classes too;
		/// an exception is logged, as Unity does, and the frame goes on.
		/// </summary>
		internal static void Invoke(Component component, string methodName, object value)
		{
			MethodInfo method = FindMethod(component.GetType(), methodName, value != null);
			if (method == null)
			{
				return;
			}
			object[] arguments = new object[method.GetParameters().Length];
			if (arguments.Length == 1 && value != null)
			{
				Type parameter = method.GetParameters()[0].ParameterType;
				arguments[0] = parameter.IsInstanceOfType(value) ? value : Convert.ChangeType(value, parameter);
			}
			try
			{
				method.Invoke(component, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}

		private static MethodInfo FindMethod(Type type, string methodName, bool withValue)
		{
			lock (methods)
			{
				if (!methods.TryGetValue((type, methodName + withValue), out MethodInfo found))
				{
					for (Type t = type; t != null && found == null; t = t.BaseType)
					{
						MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(m => m.Name == methodName && m.GetParameters().Length <= 1).ToArray();
						found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withValue ? 1 : 0)) ?? candidates.FirstOrDefault();
					}
					methods[(type, methodName + withValue)] = found;
				}
				return found;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine };
			owner.coroutines.Add(coroutine);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static bool CanResume(Coroutine coroutine)
		{
			switch (coroutine.waitingOn)
			{
				case Coroutine other:
					return other.done;
				case WWW request:
					return request.isDone;
				default:
					return frame >= coroutine.resumeFrame;
			}
		}

		/// <summary>
		/// Runs a routine up to its next yield and records what it waits on.
		/// </summary>
		private static void Step(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more)
			{
				coroutine.done = true;
				coroutine.owner.coroutines.Remove(coroutine);
				return;
			}
			object yielded = coroutine.routine.Current;
			if (yielded is IEnumerator nested)
			{
				yielded = StartCoroutine(coroutine.owner, nested);
			}
			coroutine.waitingOn = yielded;
			coroutine.resumeFrame = frame + 1;
		}
	}
}
