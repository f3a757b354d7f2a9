// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only the members that the
// game's scripts call, plus Engine.RunFrame, the host's one call for a frame of Unity's player loop.
// The 2D physics engine is not rebuilt either: a body keeps the values it is given and the host sets
// velocities and sends the collisions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string _name;
		public virtual string name {
			get { return _name; }
			set { _name = value; }
		}

		static bool IsNull(Object o) {
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			// Gives the name alone; Unity appends the type in parentheses.
			return name;
		}

		/// <summary>
		/// Destroys at once, calling OnDisable and OnDestroy now; Unity delays the destruction
		/// until after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj) {
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Component c in go.components.ToArray())
					go.RemoveComponent(c);
				GameObject.all.Remove(go);
			}
			else {
				((Component)obj).gameObject.RemoveComponent((Component)obj);
			}
			obj.destroyed = true;
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour) {
				Engine.Call(c, "Awake");
				if (activeSelf)
					Engine.Call(c, "OnEnable");
			}
			return c;
		}

		internal void RemoveComponent(Component c) {
			if (c is MonoBehaviour) {
				if (activeSelf)
					Engine.Call(c, "OnDisable");
				Engine.Call(c, "OnDestroy");
			}
			components.Remove(c);
			c.destroyed = true;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value) {
			if (activeSelf == value)
				return;
			activeSelf = value;
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(m, value ? "OnEnable" : "OnDisable");
		}

		/// <summary>
		/// If no behaviour has the method, nothing happens here; Unity's default SendMessage logs
		/// an error then.
		/// </summary>
		public void SendMessage(string methodName, object value) {
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
				Engine.Call(m, methodName, value);
		}

		// Finds an active object by its hierarchy path, such as "Scene/Cameras/SceneCamera".
		public static GameObject Find(string name) {
			// Matches only the full path from a root, so a bare name finds only a root object;
			// Unity also matches a bare name anywhere.
			return all.FirstOrDefault(go => go.activeSelf && go.transform.Path() == name);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform {
			get { return gameObject.transform; }
		}
		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}
	}

	public class MonoBehaviour : Component {
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent;

		public Vector3 position {
			// Adds parent offsets only, with none of the rotation or scale that Unity applies.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		internal string Path() {
			return parent == null ? name : parent.Path() + "/" + name;
		}
	}

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y); }
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;
		public static readonly Vector3 zero = new Vector3();

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude {
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public Vector3 normalized {
			get { return magnitude > 1e-5f ? this * (1f / magnitude) : zero; }
		}

		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public override string ToString() {
			return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x;
		public float y;
		public float z;
		public float w;
		public static readonly Quaternion identity = new Quaternion { w = 1f };
	}

	public static class Mathf {
		public static float Abs(float f) {
			return Math.Abs(f);
		}

		public static bool Approximately(float a, float b) {
			return Math.Abs(a - b) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-37f);
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	// The host sets the pointer for the next frame; a press or release lasts that frame only.
	public static class Input {
		public static bool buttonDown;
		public static bool buttonUp;
		public static Vector3 mousePosition;

		public static bool GetMouseButtonDown(int button) {
			return button == 0 && buttonDown;
		}

		public static bool GetMouseButtonUp(int button) {
			return button == 0 && buttonUp;
		}
	}

	public static class Debug {
		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public static class Application {
		public static string persistentDataPath;
		public static int targetFrameRate = -1;
	}

	// The player loop: the host's one call a frame.
	public static class Engine {
		public static void RunFrame(float deltaTime) {
			Time.deltaTime = deltaTime;
			// A behaviour runs whenever its own object's activeSelf is true, even under an
			// inactive parent, which Unity would stop.
			MonoBehaviour[] behaviours = GameObject.all.Where(go => go.activeSelf).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
			// FixedUpdate runs once a frame with the frame's deltaTime, and Start and LateUpdate
			// are never called; Unity steps FixedUpdate on a fixed clock.
			foreach (string step in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour m in behaviours)
					if (m != null && m.gameObject.activeSelf)
						Call(m, step);
			Input.buttonDown = false;
			Input.buttonUp = false;
		}

		internal static void Call(Component target, string method, params object[] args) {
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// An exception from a message reaches the host's call unwrapped and stops the frame;
			// Unity logs it and goes on.
			if (m != null)
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
		}
	}

	// A real HTTP GET; isDone turns true from another thread, and bytes are empty when it fails.
	public class WWW {
		static readonly HttpClient client = new HttpClient();
		volatile bool done;
		byte[] data = new byte[0];

		public WWW(string url) {
			Task.Run(async () => {
				try {
					data = await client.GetByteArrayAsync(url);
				}
				catch (Exception) {
				}
				done = true;
			});
		}

		public bool isDone {
			get { return done; }
		}

		public byte[] bytes {
			get { return data; }
		}
	}

	public enum CollisionDetectionMode2D {
		Discrete,
		Continuous
	}

	public class PhysicsMaterial2D : Object {
	}

	public class Rigidbody2D : Component {
		Vector2 _velocity;
		bool sleeping;
		public float angularVelocity;
		public float mass;
		public float drag;
		public float angularDrag;
		public float gravityScale;
		public float inertia;
		public bool freezeRotation;
		public bool useFullKinematicContacts;
		public Vector2 centerOfMass;
		public Vector2 position;
		public float rotation;
		public PhysicsMaterial2D sharedMaterial;
		public CollisionDetectionMode2D collisionDetectionMode;

		public Vector2 worldCenterOfMass {
			get { return new Vector2(position.x + centerOfMass.x, position.y + centerOfMass.y); }
		}

		public Vector2 velocity {
			get { return _velocity; }
			set { _velocity = value; sleeping = false; }
		}

		public void AddForce(Vector2 force) {
			sleeping = false;
		}

		public void MovePosition(Vector2 pos) {
			position = pos;
		}

		public void SetRotation(float angle) {
			rotation = angle;
		}

		public void Sleep() {
			sleeping = true;
		}

		public bool IsSleeping() {
			return sleeping;
		}

		public bool IsAwake() {
			return !sleeping;
		}
	}

	public class Collider2D : Component {
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
	}

	public class CircleCollider2D : Collider2D {
		public float radius;
	}

	public class Collision2D {
		public Collider2D collider { get; private set; }

		public Collision2D(Collider2D collider) {
			this.collider = collider;
		}
	}
}

namespace UnityEngine.EventSystems {
	// The host says whether the pointer is over the UI.
	public class EventSystem : MonoBehaviour {
		public static EventSystem current;
		public bool pointerOverUI;

		public bool IsPointerOverGameObject() {
			return pointerOverUI;
		}
	}
}
