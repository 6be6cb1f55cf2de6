// Stand-in for the Unity engine (not Unity): Camera (orthographic conversions), and components that
// only keep the values set on them: no physics simulation, rendering, sound or animation playback.
// Also the attributes, ScriptableObject, the Android bridge (calls are logged) and SceneManagement.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = "";
			Engine.Call(instance, "Awake");
			Engine.Call(instance, "OnEnable");
			return instance;
		}
	}

	// Orthographic: the camera sees orthographicSize world units above and below its position.
	public sealed class Camera : Behaviour
	{
		internal static Camera s_current;
		[SerializeField] internal float m_orthographicSize = 5f;
		[SerializeField] internal bool m_orthographic = true;

		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
		public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera current { get { return s_current; } }
		public static void SetupCurrent(Camera cur) { s_current = cur; }

		// The enabled camera tagged MainCamera, else the current one, else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
					first = first ?? (camera.enabled ? camera : null);
				}
				return s_current ? s_current : first;
			}
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 offset = new Vector3((position.x * 2f - 1f) * m_orthographicSize * aspect, (position.y * 2f - 1f) * m_orthographicSize, position.z);
			return transform.position + transform.rotation * offset;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / (m_orthographicSize * aspect) + 1f) / 2f, (local.y / m_orthographicSize + 1f) / 2f, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour { }

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal float m_normalizedTime;

		public bool IsName(string name) { return m_name == name; }
		public float normalizedTime { get { return m_normalizedTime; } }
	}

	// Keeps the state played and the parameters set; plays nothing.
	public sealed class Animator : Behaviour
	{
		private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		private string m_state;
		private float m_normalizedTime;
		[SerializeField] internal float m_speed = 1f;

		public float speed { get { return m_speed; } set { m_speed = value; } }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_state = stateName;
			m_normalizedTime = normalizedTime;
		}

		public void PlayInFixedTime(string stateName) { Play(stateName, -1, 0f); }
		public void PlayInFixedTime(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName, layer, fixedTime); }
		public void StopPlayback() { m_state = null; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_name = m_state, m_normalizedTime = m_normalizedTime };
		}

		public void SetTrigger(string name) { m_parameters[name] = true; }
		public void ResetTrigger(string name) { m_parameters[name] = false; }
		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public bool GetBool(string name) { return m_parameters.TryGetValue(name, out object v) && v is bool b && b; }
	}

	// Plays from activation (play on awake) or Play(): alive for duration + start lifetime seconds, unless looping.
	public sealed class ParticleSystem : Component
	{
		[SerializeField] internal float m_duration = 1f;
		[SerializeField] internal float m_startLifetime = 1f;
		[SerializeField] internal float m_rateOverTime = 10f;
		[SerializeField] internal bool m_loop;
		private bool m_playing;
		private float m_startTime;

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			internal ParticleSystem m_system;
			public MinMaxCurve rateOverTime { get { return m_system.m_rateOverTime; } set { m_system.m_rateOverTime = value.constant; } }
		}

		public struct MainModule
		{
			internal ParticleSystem m_system;
			public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
			public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
		}

		public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }
		public MainModule main { get { return new MainModule { m_system = this }; } }
		public bool isPlaying { get { return m_playing && (m_loop || Time.time - m_startTime < m_duration); } }

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

		public void Stop() { m_playing = false; }
		public bool IsAlive() { return m_playing && (m_loop || Time.time - m_startTime < m_duration + m_startLifetime); }

		internal override void OnActivated() { Play(); }

		internal override void OnDeactivated() { m_playing = false; }
	}

	public class Texture : Object
	{
		[SerializeField] internal int m_width = 1;
		[SerializeField] internal int m_height = 1;

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { m_width = width; m_height = height; }
	}

	public sealed class Sprite : Object
	{
		[SerializeField] internal Rect m_rect = new Rect(0f, 0f, 100f, 100f);

		public Rect rect { get { return m_rect; } }
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (!s_shaders.TryGetValue(name, out Shader shader))
			{
				s_shaders[name] = shader = new Shader { name = name };
			}
			return shader;
		}
	}

	public class Material : Object
	{
		[SerializeField] internal Shader m_shader;
		[SerializeField] internal bool m_enableInstancing;
		private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : ""; }

		private Material() { }

		public Shader shader { get { return m_shader; } set { m_shader = value; } }
		public bool enableInstancing { get { return m_enableInstancing; } set { m_enableInstancing = value; } }
		public void SetFloat(string name, float value) { m_properties[name] = value; }
		public float GetFloat(string name) { return m_properties.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetTexture(string name, Texture value) { m_properties[name] = value; }
		public Texture GetTexture(string name) { return m_properties.TryGetValue(name, out object v) ? v as Texture : null; }
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_enabled = true;
		[SerializeField] internal Material m_material;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Material material { get { return m_material; } set { m_material = value; } }
	}

	public sealed class MeshRenderer : Renderer { }

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	// Keeps velocity and settings; forces change the velocity as one physics step would.
	public sealed class Rigidbody2D : Component
	{
		[SerializeField] internal float m_mass = 1f;
		[SerializeField] internal float m_gravityScale = 1f;
		[SerializeField] internal bool m_isKinematic;
		[SerializeField] internal Vector2 m_velocity;
		[SerializeField] internal Vector2 m_centerOfMass;

		public float mass { get { return m_mass; } set { m_mass = value; } }
		public float gravityScale { get { return m_gravityScale; } set { m_gravityScale = value; } }
		public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
		public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector2 centerOfMass { get { return m_centerOfMass; } set { m_centerOfMass = value; } }
		public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (!m_isKinematic && m_mass > 0f)
			{
				m_velocity += force / m_mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
			}
		}

		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }
	}

	public sealed class Rigidbody : Component
	{
		[SerializeField] internal float m_mass = 1f;
		[SerializeField] internal bool m_isKinematic;
		[SerializeField] internal Vector3 m_velocity;

		public float mass { get { return m_mass; } set { m_mass = value; } }
		public bool isKinematic { get { return m_isKinematic; } set { m_isKinematic = value; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
	}

	public sealed class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider : Component
	{
		[SerializeField] internal bool m_enabled = true;
		[SerializeField] internal bool m_isTrigger;
		[SerializeField] internal PhysicMaterial m_material;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
		public PhysicMaterial material { get { return m_material; } set { m_material = value; } }
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] internal bool m_isTrigger;
		[SerializeField] internal PhysicsMaterial2D m_sharedMaterial;

		public bool isTrigger { get { return m_isTrigger; } set { m_isTrigger = value; } }
		public PhysicsMaterial2D sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		[SerializeField] internal float m_radius = 0.5f;
		public float radius { get { return m_radius; } set { m_radius = value; } }
	}

	// The host builds these to deliver collision messages (the public constructors are not Unity API).
	public class Collision
	{
		public Collision(GameObject gameObject, Vector3 relativeVelocity) { this.gameObject = gameObject; this.relativeVelocity = relativeVelocity; }
		public GameObject gameObject { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
	}

	public class Collision2D
	{
		public Collision2D(GameObject gameObject, Vector2 relativeVelocity) { this.gameObject = gameObject; this.relativeVelocity = relativeVelocity; }
		public GameObject gameObject { get; private set; }
		public Vector2 relativeVelocity { get; private set; }
	}

	// Keeps its volume; sounds nothing.
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] internal float m_volume = 1f;

		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
	}

	// The Android bridge: each call is logged through EngineHost.Log; calls answer the type's default.
	public class AndroidJavaObject
	{
		private readonly string m_name;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_name = className;
			EngineHost.Log("Android: new " + className + "(" + string.Join(", ", args) + ")");
		}

		internal AndroidJavaObject(string name, bool quiet) { m_name = name; }

		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Log(methodName, args); return Answer<ReturnType>(methodName); }
		public FieldType GetStatic<FieldType>(string fieldName) { EngineHost.Log("Android: " + m_name + "." + fieldName); return Answer<FieldType>(fieldName); }

		private void Log(string methodName, object[] args) { EngineHost.Log("Android: " + m_name + "." + methodName + "(" + string.Join(", ", args) + ")"); }

		private T Answer<T>(string member)
		{
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(m_name + "." + member, true) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	// One scene, the host's.
	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = "Main" }; }
	}
}
