// Stand-in for the Unity engine (not Unity): MonoBehaviour, coroutines, the frame loop that sends
// the messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy),
// and EngineHost, the host program's handle on the stand-in (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_resumeAt;
		internal int m_frameYielded;
		internal bool m_done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!Engine.IsRunning(m_gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { m_owner = this, m_routine = routine };
			coroutine.m_stack.Push(routine);
			Engine.s_coroutines.Add(coroutine);
			Engine.Advance(coroutine);
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.m_owner == this && c.m_routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
	}

	// The frame loop and the object registry behind EngineHost.
	internal static class Engine
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Object> s_pendingDestroys = new List<Object>();
		internal static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
		internal static int s_frame;
		private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

		internal static bool IsRunning(GameObject go)
		{
			return go != null && !go.m_destroyed && !go.m_template && go.activeInHierarchy;
		}

		// The message's method with that many parameters on the most derived class declaring one, any access level.
		private static MethodInfo Find(Type type, string name, int parameters)
		{
			if (!s_methods.TryGetValue((type, name + parameters), out MethodInfo found))
			{
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
				}
				s_methods[(type, name + parameters)] = found;
			}
			return found;
		}

		internal static bool Has(object target, string name) { return Find(target.GetType(), name, 0) != null; }

		internal static object Call(object target, string name)
		{
			MethodInfo method = Find(target.GetType(), name, 0);
			return method == null ? null : Invoke(target, method, null);
		}

		internal static bool Send(object target, string name, object value)
		{
			MethodInfo method = Find(target.GetType(), name, 1);
			Type parameter = method?.GetParameters()[0].ParameterType;
			if (method == null || (value == null ? parameter.IsValueType : !parameter.IsInstanceOfType(value)))
			{
				method = Find(target.GetType(), name, 0);
			}
			if (method == null)
			{
				return false;
			}
			object result = Invoke(target, method, method.GetParameters().Length == 1 ? new[] { value } : null);
			if (result is IEnumerator routine && target is MonoBehaviour behaviour)
			{
				behaviour.StartCoroutine(routine);
			}
			return true;
		}

		// As in Unity, an exception in a message is logged and the frame goes on.
		private static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		private static IEnumerable<MonoBehaviour> Behaviours(GameObject root) { return Components(root).OfType<MonoBehaviour>(); }

		private static IEnumerable<Component> Components(GameObject root)
		{
			foreach (Component c in root.m_components.ToArray())
			{
				yield return c;
			}
			foreach (Transform child in root.m_transform.m_children.ToArray())
			{
				foreach (Component c in Components(child.m_gameObject))
				{
					yield return c;
				}
			}
		}

		internal static void OnComponentAdded(Component component)
		{
			if (IsRunning(component.m_gameObject))
			{
				if (component is MonoBehaviour behaviour)
				{
					Wake(behaviour);
				}
				else
				{
					component.OnActivated();
				}
			}
		}

		private static void Wake(MonoBehaviour behaviour)
		{
			if (!behaviour.m_awoken)
			{
				behaviour.m_awoken = true;
				Call(behaviour, "Awake");
			}
			if (behaviour.m_enabled && !behaviour.m_onEnableCalled && !behaviour.m_destroyed && IsRunning(behaviour.m_gameObject))
			{
				behaviour.m_onEnableCalled = true;
				Call(behaviour, "OnEnable");
			}
		}

		private static void Disable(MonoBehaviour behaviour)
		{
			if (behaviour.m_onEnableCalled)
			{
				behaviour.m_onEnableCalled = false;
				Call(behaviour, "OnDisable");
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			if (b is MonoBehaviour behaviour && behaviour.m_awoken && IsRunning(b.m_gameObject))
			{
				if (b.m_enabled)
				{
					Wake(behaviour);
				}
				else
				{
					Disable(behaviour);
				}
			}
		}

		internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
		{
			if (go.m_template)
			{
				return;
			}
			bool active = go.activeInHierarchy;
			if (active && !wasActive)
			{
				foreach (Component component in Components(go))
				{
					if (IsRunning(component.m_gameObject) && !component.m_destroyed)
					{
						if (component is MonoBehaviour behaviour)
						{
							Wake(behaviour);
						}
						else
						{
							component.OnActivated();
						}
					}
				}
			}
			else if (!active && wasActive)
			{
				Deactivate(go);
			}
		}

		private static void Deactivate(GameObject go)
		{
			foreach (Component component in Components(go))
			{
				if (component is MonoBehaviour behaviour)
				{
					Disable(behaviour);
					StopCoroutines(c => c.m_owner == behaviour);
				}
				else
				{
					component.OnDeactivated();
				}
			}
		}

		internal static void MarkTemplate(GameObject go)
		{
			go.m_template = true;
			foreach (Transform child in go.m_transform.m_children)
			{
				MarkTemplate(child.m_gameObject);
			}
		}

		// A template is an asset: as Unity does, destroying it logs an error and keeps it.
		private static bool RefuseAsset(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.m_gameObject;
			if (go == null || !go.m_template)
			{
				return false;
			}
			Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			return true;
		}

		internal static void DeferDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !RefuseAsset(obj))
			{
				s_pendingDestroys.Add(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed || RefuseAsset(obj))
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (IsRunning(go))
				{
					Deactivate(go);
				}
				List<MonoBehaviour> behaviours = Behaviours(go).ToList();
				if (go.m_transform.m_parent != null)
				{
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
					go.m_transform.m_parent = null;
				}
				foreach (MonoBehaviour behaviour in behaviours)
				{
					StopCoroutines(c => c.m_owner == behaviour);
					if (behaviour.m_awoken)
					{
						Call(behaviour, "OnDestroy");
					}
				}
				MarkDestroyed(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			}
			else if (obj is Component component)
			{
				if (component is MonoBehaviour behaviour)
				{
					Disable(behaviour);
					StopCoroutines(c => c.m_owner == behaviour);
					if (behaviour.m_awoken)
					{
						Call(behaviour, "OnDestroy");
					}
				}
				component.m_gameObject.m_components.Remove(component);
				component.m_destroyed = true;
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		private static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.m_transform.m_children)
			{
				MarkDestroyed(child.m_gameObject);
			}
			go.m_components.ForEach(c => c.m_destroyed = true);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines.Where(c => match(c)).ToArray())
			{
				c.m_done = true;
				s_coroutines.Remove(c);
			}
		}

		// Runs the coroutine until its next yield; a nested IEnumerator runs at once inside it.
		internal static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					moved = false;
					c.m_stack.Clear();
				}
				if (c.m_done)
				{
					return;
				}
				if (!moved)
				{
					if (c.m_stack.Count > 0)
					{
						c.m_stack.Pop();
					}
					if (c.m_stack.Count == 0)
					{
						c.m_done = true;
						s_coroutines.Remove(c);
						foreach (Coroutine waiting in s_coroutines.Where(w => w.m_wait == c).ToArray())
						{
							Advance(waiting);
						}
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					c.m_stack.Push(nested);
					continue;
				}
				c.m_wait = current;
				c.m_frameYielded = s_frame;
				c.m_resumeAt = current is WaitForSeconds wait ? Time.s_time + wait.m_Seconds : 0f;
				return;
			}
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.m_wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || c.m_frameYielded >= s_frame)
			{
				return false;
			}
			switch (c.m_wait)
			{
				case WaitForSeconds _: return Time.s_time >= c.m_resumeAt;
				case Coroutine other: return other.m_done;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				default: return true;
			}
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && c.m_owner.m_destroyed)
				{
					StopCoroutines(x => x == c);
				}
				else if (!c.m_done && Ready(c, endOfFrame))
				{
					Advance(c);
				}
			}
		}

		private static void Broadcast(string message, bool starting = false)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!IsRunning(go))
				{
					continue;
				}
				foreach (Component component in go.m_components.ToArray())
				{
					if (!(component is MonoBehaviour b) || b.m_destroyed || !b.m_enabled || !b.m_awoken || !IsRunning(go) || b.m_started == starting)
					{
						continue;
					}
					if (starting)
					{
						b.m_started = true;
					}
					if (Has(b, message))
					{
						// Any message that returns an IEnumerator is run as a coroutine here,
						// including Update, FixedUpdate and LateUpdate, while Unity runs only
						// Start this way among these and reports an error for the others.
						if (Call(b, message) is IEnumerator routine)
						{
							b.StartCoroutine(routine);
						}
					}
				}
			}
		}

		internal static void Step(float deltaTime)
		{
			s_frame++;
			Time.s_unscaledDeltaTime = deltaTime;
			Time.s_deltaTime = deltaTime * Time.timeScale;
			Time.s_time += Time.s_deltaTime;
			Time.s_unscaledTime += deltaTime;
			Input.BeginFrame();
			Broadcast("Start", true);
			Time.s_fixedAccumulator += Time.s_deltaTime;
			// The accumulator is drained with no limit, so one long step of 1 second at timeScale
			// 1 and a fixedDeltaTime of 0.02 gives 50 FixedUpdate rounds, while Unity caps the
			// time fed to fixed steps in a frame at Time.maximumDeltaTime.
			while (Time.fixedDeltaTime > 0f && Time.s_fixedAccumulator >= Time.fixedDeltaTime)
			{
				Time.s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.s_inFixedUpdate = true;
				Broadcast("FixedUpdate");
				Time.s_inFixedUpdate = false;
			}
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			RunCoroutines(true);
			foreach (Object pending in s_pendingDestroys.ToArray())
			{
				s_pendingDestroys.Remove(pending);
				DestroyNow(pending);
			}
			Input.EndFrame();
		}

		internal static void Reset()
		{
			foreach (GameObject go in s_objects.Where(g => g.m_transform.m_parent == null && !g.m_template).ToArray())
			{
				DestroyNow(go);
			}
			foreach (GameObject go in s_objects.ToArray())
			{
				MarkDestroyed(go);
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_pendingDestroys.Clear();
			s_resources.Clear();
			s_frame = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Camera.s_current = null;
		}
	}

	// Not Unity API: the host program's handle on the stand-in engine.
	public static class EngineHost
	{
		// Where OpenURL, Android bridge calls and Debug.Log go.
		public static Action<string> Log = Console.WriteLine;

		// Exceptions thrown by game messages and coroutines (logged and swallowed, as Unity does).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string PlayerPrefsFile
		{
			get { return PlayerPrefs.s_file; }
			set { PlayerPrefs.SetFile(value); }
		}

		// Destroys every live object at once and puts the engine back as at start.
		public static void Reset()
		{
			Engine.Reset();
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Exceptions.Clear();
		}

		// One frame: pending Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame
		// coroutines, deferred destroys.
		public static void Step(float deltaTime = 1f / 30f) { Engine.Step(deltaTime); }

		// Steps until that much unscaled time passed.
		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			float end = Time.s_unscaledTime + seconds - deltaTime * 0.001f;
			while (Time.s_unscaledTime < end)
			{
				Step(deltaTime);
			}
		}

		public static void MouseDown(Vector3 screenPosition) { Input.Press(screenPosition, true); }
		public static void MouseUp(Vector3 screenPosition) { Input.Press(screenPosition, false); }
		public static void MouseMove(Vector3 screenPosition) { Input.Move(screenPosition); }
		// The key is down in the next frame only.
		public static void KeyDown(KeyCode key) { Input.PressKey(key); }

		// A template outside the live scene: its scripts get no messages; children added are templates too.
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		// What Resources.Load(path) returns.
		public static void RegisterPrefab(string path, Object template) { Engine.s_resources[path] = template; }

		public static void MapHost(string host, string folder) { WWW.s_hosts[host] = folder; }

		public static IEnumerable<GameObject> LiveObjects() { return Engine.s_objects.Where(go => !go.m_template && !go.m_destroyed).ToArray(); }

		// Gives each null serialized reference (GameObject, Transform, a component, or an array or
		// List of them) in root's hierarchy a blank placeholder: a new child named after the field.
		public static void FillUnsetReferences(GameObject root)
		{
			foreach (Component component in root.GetComponentsInChildren<Component>(true))
			{
				foreach (FieldInfo field in Cloner.SerializedFields(component.GetType()))
				{
					if (field.GetValue(component) != null)
					{
						continue;
					}
					Type type = field.FieldType;
					Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : type;
					if (!(element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element)) || element.IsAbstract)
					{
						continue;
					}
					GameObject placeholder = new GameObject(field.Name);
					if (component.transform is RectTransform)
					{
						placeholder.AddComponent<RectTransform>();
					}
					placeholder.transform.SetParent(component.transform, false);
					Object value = element == typeof(GameObject) ? placeholder : (Object)placeholder.AddComponent(element);
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, 1);
						array.SetValue(value, 0);
						field.SetValue(component, array);
					}
					else if (type != element)
					{
						IList list = (IList)Activator.CreateInstance(type);
						list.Add(value);
						field.SetValue(component, list);
					}
					else
					{
						field.SetValue(component, value);
					}
				}
			}
		}
	}
}
