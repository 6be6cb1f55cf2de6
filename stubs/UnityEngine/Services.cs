// Stand-in for the Unity engine (not Unity): Time, Input, Random, PlayerPrefs, Application, Screen,
// Debug, Resources, JsonUtility and WWW. The host (EngineHost) drives time, input, reachability,
// the resources registry, the PlayerPrefs file and the WWW host mapping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Time
	{
		internal static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime, s_fixedAccumulator;
		internal static bool s_inFixedUpdate;

		public static float time { get { return s_time; } }
		/// <summary>
		/// This equals time here; Unity counts it from the last scene load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return s_time; } }
		public static float deltaTime { get { return s_inFixedUpdate ? fixedDeltaTime : s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDeltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			s_time = s_unscaledTime = s_deltaTime = s_unscaledDeltaTime = s_fixedAccumulator = 0f;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum KeyCode { Escape = 27 }

	// The mouse (button 0) and a key held down for one frame; a press or release set by the host
	// shows for one frame.
	public static class Input
	{
		private static bool s_down, s_up, s_pendingDown, s_pendingUp;
		private static Vector3 s_position, s_pendingPosition;
		private static KeyCode? s_keyDown, s_pendingKey;

		public static Vector3 mousePosition { get { return s_position; } }
		/// <summary>
		/// Only button 0 is tracked, so other buttons never report a press or release, unlike
		/// Unity, which reports every mouse button.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetKeyDown(KeyCode key) { return s_keyDown == key; }

		internal static void PressKey(KeyCode key) { s_pendingKey = key; }

		internal static void Press(Vector3 position, bool down)
		{
			s_pendingPosition = position;
			if (down)
			{
				s_pendingDown = true;
			}
			else
			{
				s_pendingUp = true;
			}
		}

		// The pointer moves at once, pressed or not.
		internal static void Move(Vector3 position)
		{
			s_position = s_pendingPosition = position;
		}

		internal static void BeginFrame()
		{
			if (s_pendingDown || s_pendingUp)
			{
				s_position = s_pendingPosition;
			}
			s_down = s_pendingDown;
			s_up = s_pendingUp;
			s_pendingDown = s_pendingUp = false;
			s_keyDown = s_pendingKey;
			s_pendingKey = null;
		}

		internal static void EndFrame() { s_down = s_up = false; s_keyDown = null; }

		internal static void Reset()
		{
			s_down = s_up = s_pendingDown = s_pendingUp = false;
			s_keyDown = s_pendingKey = null;
			s_position = s_pendingPosition = Vector3.zero;
		}
	}

	public static class Random
	{
		private static System.Random s_random = new System.Random();

		public static void InitState(int seed) { s_random = new System.Random(seed); }
		public static float value { get { return (float)s_random.NextDouble(); } }
		/// <summary>
		/// NextDouble never yields 1, so maxInclusive itself is never returned, although Unity's
		/// float Range can return it.
		/// </summary>
		public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)s_random.NextDouble() * (maxInclusive - minInclusive); }

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive == maxExclusive)
			{
				return minInclusive;
			}
			return minInclusive < maxExclusive ? s_random.Next(minInclusive, maxExclusive) : s_random.Next(maxExclusive + 1, minInclusive + 1);
		}

	}

	// Kept in memory, and in a JSON file ({"ints":{},"strings":{}}) when the host names one.
	public static class PlayerPrefs
	{
		internal static string s_file;
		private static Dictionary<string, int> s_ints = new Dictionary<string, int>();
		private static Dictionary<string, string> s_strings = new Dictionary<string, string>();

		private class Store
		{
			public Dictionary<string, int> ints { get; set; }
			public Dictionary<string, string> strings { get; set; }
		}

		internal static void Reset()
		{
			s_file = null;
			s_ints.Clear();
			s_strings.Clear();
		}

		internal static void SetFile(string file)
		{
			Reset();
			s_file = file;
			if (file != null && File.Exists(file))
			{
				Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file));
				s_ints = store.ints ?? s_ints;
				s_strings = store.strings ?? s_strings;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return s_ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return s_strings.TryGetValue(key, out string v) ? v : defaultValue; }
		/// <summary>
		/// Each set writes the file at once when one is named, while Unity keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); s_ints[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); s_strings[key] = value; Save(); }

		private static void Remove(string key)
		{
			s_ints.Remove(key);
			s_strings.Remove(key);
		}

		public static void Save()
		{
			if (s_file != null)
			{
				File.WriteAllText(s_file, JsonSerializer.Serialize(new Store { ints = s_ints, strings = s_strings }));
			}
		}
	}

	public static class Application
	{
		public static NetworkReachability internetReachability { get { return EngineHost.InternetReachability; } }
		/// <summary>
		/// The URL is only logged here; Unity opens it with the platform's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed here, whereas Unity reports the size of the actual display or
		/// window.
		/// </summary>
		public static int width { get { return 1242; } }
		public static int height { get { return 2208; } }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log?.Invoke(message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogException(Exception exception)
		{
			// Besides logging, the exception is kept in EngineHost.Exceptions, which Unity's
			// Debug.LogException does not do.
			EngineHost.Exceptions.Add(exception);
			Log("Exception: " + exception);
		}
	}

	public static class Resources
	{
		public static Object Load(string path) { return Engine.s_resources.TryGetValue(path, out Object obj) ? obj : null; }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			Object obj = Load(path);
			if (obj is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(obj) ? obj : null;
		}

		// Every object of that type, live or template, active or not, as an array of that type.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.s_objects)
			{
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				found.AddRange(go.m_components.Where(type.IsInstanceOfType));
			}
			found.AddRange(Engine.s_resources.Values.Where(o => !(o is GameObject) && type.IsInstanceOfType(o) && !o.m_destroyed).Distinct());
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

	}

	// Public and [SerializeField] fields of serializable types, as Unity's JsonUtility writes them.
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			return obj == null ? "" : Write(obj, 0).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			object target = Activator.CreateInstance(type, true);
			Read(JsonNode.Parse(json).AsObject(), target);
			return target;
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			return Cloner.SerializedFields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType));
		}

		private static JsonNode Write(object value, int depth)
		{
			switch (value)
			{
				case null: return null;
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b);
				case Enum e: return JsonValue.Create(System.Convert.ToInt64(e));
				case float f: return JsonValue.Create(f);
				case double d: return JsonValue.Create(d);
				case IConvertible c when value.GetType().IsPrimitive: return JsonValue.Create(System.Convert.ToDecimal(c));
				case IList list:
					JsonArray array = new JsonArray();
					foreach (object item in list)
					{
						array.Add(Write(item, depth + 1));
					}
					return array;
			}
			JsonObject obj = new JsonObject();
			if (depth <= 10)
			{
				foreach (FieldInfo field in Fields(value.GetType()))
				{
					object fieldValue = field.GetValue(value);
					if (fieldValue != null)
					{
						obj[field.Name] = Write(fieldValue, depth + 1);
					}
					else if (field.FieldType == typeof(string))
					{
						obj[field.Name] = "";
					}
					else if (typeof(IList).IsAssignableFrom(field.FieldType))
					{
						obj[field.Name] = new JsonArray();
					}
				}
			}
			return obj;
		}

		private static void Read(JsonObject json, object target)
		{
			foreach (FieldInfo field in Fields(target.GetType()))
			{
				if (json.TryGetPropertyValue(field.Name, out JsonNode node))
				{
					field.SetValue(target, Convert(node, field.FieldType));
				}
			}
		}

		private static object Convert(JsonNode node, Type type)
		{
			if (node == null)
			{
				return null;
			}
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<object> items = node.AsArray().Select(n => Convert(n, element)).ToList();
				IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
				}
				return list;
			}
			if (type == typeof(string))
			{
				return node.GetValue<JsonElement>().ToString();
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, node.GetValue<long>());
			}
			if (type.IsPrimitive)
			{
				JsonElement e = node.GetValue<JsonElement>();
				return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : System.Convert.ChangeType(e.GetDouble(), type);
			}
			object target = Activator.CreateInstance(type, true);
			Read(node.AsObject(), target);
			return target;
		}
	}

	// A request: a host mapped by EngineHost.MapHost reads the URL's path from that folder, any
	// other host is a real HTTP GET. With no network (EngineHost.InternetReachability) it fails.
	public class WWW : CustomYieldInstruction
	{
		internal static readonly Dictionary<string, string> s_hosts = new Dictionary<string, string>();
		private static readonly HttpClient s_client = new HttpClient();
		private readonly Task<byte[]> m_task;
		private byte[] m_bytes;

		// With no network, a malformed URL or a missing file the request fails: it has no bytes.
		public WWW(string url)
		{
			if (EngineHost.InternetReachability == NetworkReachability.NotReachable || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
			{
				return;
			}
			if (s_hosts.TryGetValue(uri.Host, out string folder))
			{
				string path = Path.Combine(folder, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
				if (File.Exists(path))
				{
					m_bytes = File.ReadAllBytes(path);
				}
			}
			else
			{
				m_task = s_client.GetByteArrayAsync(uri);
			}
		}

		public bool isDone { get { return m_task == null || m_task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }

		public byte[] bytes
		{
			get
			{
				if (m_bytes == null && m_task != null && m_task.IsCompletedSuccessfully)
				{
					m_bytes = m_task.Result;
				}
				return m_bytes ?? new byte[0];
			}
		}

		public string text { get { return isDone ? System.Text.Encoding.UTF8.GetString(bytes) : ""; } }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }

	}
}
