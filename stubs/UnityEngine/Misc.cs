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

		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static void SetupCurrent(Camera cur) { s_current = cur; }

		// The enabled camera tagged MainCamera, else the current one, else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.tag == "MainCamera")
					{
						return camera;
					}
					first = first ?? (camera.enabled ? camera : null);
				}
				// Unity's Camera.main gives null when no enabled camera is tagged MainCamera,
				// while this stub falls back to the camera set by SetupCurrent and then to the
				// first enabled camera found.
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

		public bool IsName(string name) { return m_name == name; }
	}

	// Keeps the state played and the parameters set; plays nothing.
	public sealed class Animator : Behaviour
	{
		private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
		private string m_state;
		[SerializeField] internal float m_speed = 1f;

		public float speed { get { return m_speed; } set { m_speed = value; } }

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		/// <summary>
		/// Layer and normalized time are ignored, and GetCurrentAnimatorStateInfo reports the new
		/// state at once, whereas Unity switches state at the animator's next update.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime) { m_state = stateName; }

		public void PlayInFixedTime(string stateName) { Play(stateName, -1, 0f); }
		public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName, layer, fixedTime); }
		/// <summary>
		/// Clears the state played, while in Unity StopPlayback only leaves the recorder's playback
		/// mode and does not clear the current state.
		/// </summary>
		public void StopPlayback() { m_state = null; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_name = m_state };
		}

		public void SetBool(string name, bool value) { m_parameters[name] = value; }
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

		public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.time;
		}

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
			// Any name gives a shader here, created on first request and cached, where Unity's
			// Shader.Find returns null for a name it does not know.
			if (!s_shaders.TryGetValue(name, out Shader shader))
			{
				s_shaders[name] = shader = new Shader { name = name };
			}
			return shader;
		}
	}

	public class Material : Object
	{
		[SerializeField] internal bool m_enableInstancing;
		private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material(Shader shader) { name = shader != null ? shader.name : ""; }

		public bool enableInstancing { get { return m_enableInstancing; } set { m_enableInstancing = value; } }
		public void SetFloat(string name, float value) { m_properties[name] = value; }
		public void SetTexture(string name, Texture value) { m_properties[name] = value; }
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
	}

	public sealed class MeshRenderer : Renderer { }

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	// Keeps velocity and settings; forces change the velocity as one physics step would.
	public sealed class Rigidbody2D : Component
	{
		[SerializeField] internal float m_mass = 1f;
		[SerializeField] internal bool m_isKinematic;
		[SerializeField] internal Vector2 m_velocity;
		[SerializeField] internal Vector2 m_centerOfMass;

		public float mass { get { return m_mass; } set { m_mass = value; } }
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

		/// <summary>
		/// The position is ignored, so the force causes no spin, while Unity also applies torque
		/// from the force's offset to the center of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }
	}

	public sealed class Rigidbody : Component { }

	public sealed class PhysicMaterial : Object { }

	public class Collider : Component
	{
		[SerializeField] internal PhysicMaterial m_material;

		public PhysicMaterial material { get { return m_material; } set { m_material = value; } }
	}

	public sealed class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider2D : Behaviour
	{
		[SerializeField] internal PhysicsMaterial2D m_sharedMaterial;

		public PhysicsMaterial2D sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
	}

	public sealed class CircleCollider2D : Collider2D { }

	// What a collision message carries; the example's host delivers none.
	public class Collision
	{
		public GameObject gameObject { get; }
		public Vector3 relativeVelocity { get; }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; }
		public Vector2 relativeVelocity { get; }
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

		internal AndroidJavaObject(string name) { m_name = name; }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Log(methodName, args); return Answer<ReturnType>(methodName); }
		public FieldType GetStatic<FieldType>(string fieldName) { EngineHost.Log("Android: " + m_name + "." + fieldName); return Answer<FieldType>(fieldName); }

		private void Log(string methodName, object[] args) { EngineHost.Log("Android: " + m_name + "." + methodName + "(" + string.Join(", ", args) + ")"); }

		private T Answer<T>(string member)
		{
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(m_name + "." + member) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	// One scene, the host's: nothing of it is called (BossHand only names the namespace).
	public static class SceneManager { }
}
