// Stand-in for the Unity engine (not Unity): Object, Component, Behaviour and GameObject.
// Destroyed objects compare equal to null, Destroy is deferred to the end of the frame and
// Instantiate deep-copies a hierarchy, remapping references inside it to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class Object
	{
		internal bool m_destroyed;
		private string m_name;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public HideFlags hideFlags { get; set; }

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { Engine.DeferDestroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, true); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Cloner.Clone(original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.m_destroyed || go.m_template || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				found.AddRange(go.m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed));
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public override string name { get { return m_gameObject != null ? m_gameObject.name : base.name; } set { if (m_gameObject != null) m_gameObject.name = value; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		// Engine components that react to their object becoming active or inactive (no messages).
		internal virtual void OnActivated() { }
		internal virtual void OnDeactivated() { }
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				Engine.OnEnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && Engine.IsRunning(m_gameObject); } }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_template;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool template)
		{
			this.name = name;
			m_template = template;
			m_transform = new Transform();
			Attach(m_transform);
			Engine.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws when a tag is set
		/// that is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			m_activeSelf = value;
			Engine.OnHierarchyActiveChanged(this, before);
		}

		internal void Attach(Component component)
		{
			component.m_gameObject = this;
			m_components.Add(component);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			// Only the first type named by each RequireComponent is read here, while Unity adds
			// every type the attribute names, up to three.
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return type == typeof(RectTransform) && !(m_transform is RectTransform) ? m_transform.ReplaceWithRect() : m_transform;
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			Engine.OnComponentAdded(component);
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy || m_destroyed)
			{
				return;
			}
			found.AddRange(GetComponents<T>());
			foreach (Transform child in m_transform.m_children)
			{
				child.m_gameObject.CollectInChildren(found, includeInactive);
			}
		}

		/// <summary>
		/// The walk up the parents checks no object's activity, while Unity's GetComponentInParent
		/// by default skips components on inactive objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				T found = t.m_gameObject.GetComponent<T>();
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Receivers are called whether or not the object is active in the hierarchy; Unity sends
		/// no message to an inactive object.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToArray())
			{
				if (!behaviour.m_destroyed)
				{
					received |= Engine.Send(behaviour, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject Find(string name)
		{
			// A leading slash is dropped, so a single name such as "/Hand" also matches objects
			// that have a parent, whereas in Unity a leading slash limits the search to root
			// objects.
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in Engine.s_objects)
			{
				if (go.m_template || !go.activeInHierarchy || go.name != path[0] || path.Length > 1 && go.m_transform.m_parent != null)
				{
					continue;
				}
				Transform found = path.Length > 1 ? go.m_transform.Find(path[1]) : go.m_transform;
				if (found != null && found.m_gameObject.activeInHierarchy)
				{
					return found.m_gameObject;
				}
			}
			return null;
		}
	}

	// Instantiate: copies a hierarchy and the serialized fields of its components, as Unity does:
	// public and [SerializeField] fields of serializable types; references to objects inside the
	// copied hierarchy point at the copies, others stay as they were.
	internal static class Cloner
	{
		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		private static readonly object Skip = new object();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
			{
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
							&& f.FieldType != typeof(object) && !f.FieldType.IsInterface && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				}
				s_fields[type] = fields = list.ToArray();
			}
			return fields;
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Engine.Call(copy, "Awake");
					Engine.Call(copy, "OnEnable");
				}
				return copy;
			}
			bool template = parent != null && parent.gameObject.m_template;
			GameObject root = CopyTree(source, map, template);
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			root.name = source.name + "(Clone)";
			Transform t = root.m_transform;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			if (parent == null || worldPositionStays)
			{
				t.position = source.m_transform.position;
				t.rotation = source.m_transform.rotation;
				if (parent != null)
				{
					Vector3 s = source.m_transform.lossyScale, p = parent.lossyScale;
					t.m_localScale = new Vector3(p.x == 0f ? 0f : s.x / p.x, p.y == 0f ? 0f : s.y / p.y, p.z == 0f ? 0f : s.z / p.z);
				}
			}
			Engine.OnHierarchyActiveChanged(root, false);
			return map[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, bool template)
		{
			GameObject copy = new GameObject(source.name, template);
			copy.m_activeSelf = source.m_activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			if (source.m_transform is RectTransform)
			{
				copy.m_transform.ReplaceWithRect();
			}
			foreach (Component component in source.m_components)
			{
				if (component is Transform)
				{
					map[component] = copy.m_transform;
					continue;
				}
				Component c = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(c);
				map[component] = c;
			}
			foreach (Transform child in source.m_transform.m_children)
			{
				GameObject childCopy = CopyTree(child.m_gameObject, map, template);
				childCopy.m_transform.m_parent = copy.m_transform;
				copy.m_transform.m_children.Add(childCopy.m_transform);
			}
			return copy;
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo field in SerializedFields(source.GetType()))
			{
				object value = CopyValue(field.GetValue(source), map, depth);
				if (value != Skip)
				{
					field.SetValue(target, value);
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Type type = value.GetType();
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object copy) ? copy : o;
			}
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal)
			{
				return value;
			}
			if (depth > 10)
			{
				return Skip;
			}
			if (value is Array array && type.GetArrayRank() == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element = CopyValue(array.GetValue(i), map, depth + 1);
					if (element == Skip)
					{
						return Skip;
					}
					copy.SetValue(element, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element = CopyValue(item, map, depth + 1);
					if (element == Skip)
					{
						return Skip;
					}
					copy.Add(element);
				}
				return copy;
			}
			if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
			{
				return value;
			}
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type))
			{
				return Skip;
			}
			object clone = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
				? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type)
				: Activator.CreateInstance(type, true);
			if (type.IsValueType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object fieldValue = CopyValue(field.GetValue(value), map, depth + 1);
					field.SetValue(clone, fieldValue == Skip ? field.GetValue(value) : fieldValue);
				}
				return clone;
			}
			CopyFields(value, clone, map, depth + 1);
			return clone;
		}
	}
}
