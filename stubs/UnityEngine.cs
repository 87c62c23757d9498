// Stand-in for the Unity engine, which is not to be had here. It is no rebuild of Unity: it holds
// only the members that src/ calls, written from those callers, and Host, through which the
// program that does Unity's part (example/) and the tests run the frames and hand in a touch or
// the back key. Nothing is drawn; WWW sends nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		public static T Instantiate<T>(T original) where T : Object {
			// The only originals here are the blank placeholders of Resources.Load: a name is all
			// there is to copy.
			return new GameObject(original.name + "(Clone)") as T;
		}

		/// <summary>Takes the object out of the scene.</summary>
		public static void Destroy(Object obj) {
			Host.objects.Remove(obj as GameObject);
		}
	}

	public class GameObject : Object {
		readonly List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf;
		public Transform transform { get; }

		public GameObject(string name = "GameObject") {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour) Host.behaviours.Add(behaviour);
			return component;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type) { return components.Find(type.IsInstanceOfType); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
	}

	public class Behaviour : Component {
		public bool enabled { get; set; } = true;
	}

	public class Collider : Behaviour { }

	public class Sprite : Object { }

	public class SpriteRenderer : Behaviour {
		public Color color = new Color(1f, 1f, 1f);
		public Sprite sprite;
	}

	public struct Ray { }

	public struct RaycastHit {
		public Transform transform;
	}

	public class Camera : Behaviour {
		public Color backgroundColor;
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
	}

	/// <summary>
	/// Start and Update are found by name, as Unity does; Start (an IEnumerator Start runs as a
	/// coroutine) once, before the first Update, while the object is active.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine(routine);
			Host.coroutines.Add(coroutine);
			// Runs at once up to its first yield.
			coroutine.Step();
			return coroutine;
		}

		internal void Call(string method) {
			MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			object result = info?.Invoke(this, null);
			if (result is IEnumerator routine) StartCoroutine(routine);
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine {
		readonly IEnumerator routine;
		object wait;
		float until;
		int frame;
		internal bool done;

		internal Coroutine(IEnumerator routine) { this.routine = routine; }

		// A routine waited on must end, WaitForSeconds counts game time, anything else waits one frame.
		internal bool Ready => wait is Coroutine coroutine ? coroutine.done
			: wait is WaitForSeconds ? Time.time >= until : Host.frame > frame;

		internal void Step() {
			if (!routine.MoveNext()) {
				done = true;
				return;
			}
			wait = routine.Current;
			frame = Host.frame;
			if (wait is WaitForSeconds seconds) until = Time.time + seconds.seconds;
		}
	}

	/// <summary>
	/// The host's side of the stand-in: the objects of the scene and the frame loop.
	/// </summary>
	public static class Host {
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame;
		/// <summary>Touched, or the back key down, for the next frame only.</summary>
		public static GameObject touched;
		public static bool back;
		/// <summary>The scene SceneManager.LoadScene asked for; the old scene is gone after that frame.</summary>
		public static string loaded_scene;

		public static bool Waiting => coroutines.Exists(coroutine => !coroutine.done);

		public static void Frame(float delta) {
			frame++;
			Time.deltaTime = delta;
			Time.time += delta;
			foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
				if (!behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
				if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy) behaviour.Call("Update");
			}
			foreach (Coroutine coroutine in coroutines.ToArray()) {
				if (!coroutine.done && coroutine.Ready) coroutine.Step();
			}
			coroutines.RemoveAll(coroutine => coroutine.done);
			touched = null;
			back = false;
			if (loaded_scene != null) Clear();
		}

		public static void Clear() {
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
		}
	}

	public static class Time {
		public static float time;
		public static float deltaTime;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static Vector3 mousePosition;
		public static bool GetMouseButtonDown(int button) { return button == 0 && Host.touched != null; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Host.back; }
	}

	public static class Physics {
		/// <summary>Hits the touched object while it is active and its Collider is enabled.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit = new RaycastHit();
			GameObject touched = Host.touched;
			Collider collider = touched?.GetComponent<Collider>();
			if (collider == null || !collider.enabled || !touched.activeInHierarchy) return false;
			hit.transform = touched.transform;
			return true;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color black => new Color(0f, 0f, 0f);
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static string GetString(string key, string defaultValue) {
			return values.TryGetValue(key, out object value) ? (string)value : defaultValue;
		}
		public static void SetInt(string key, int value) {
			values[key] = value;
			Console.WriteLine("  saved: " + key + " = " + value);
		}
		public static void Save() { }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("  log: " + message); }
	}

	public static class Resources {
		/// <summary>The art is not here: a blank placeholder object of that name, outside the scene.</summary>
		public static T Load<T>(string path) where T : Object {
			GameObject asset = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			Host.objects.Remove(asset);
			return asset as T;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute {
		public TextAreaAttribute(int minLines, int maxLines) { }
	}

	public class WWWForm {
		internal readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, int value) { fields.Add(fieldName + "=" + value); }
	}

	/// <summary>Stands in for the request to the game's clear server: sends nothing, completes at once.</summary>
	public class WWW {
		public WWW(string url, WWWForm form) {
			Console.WriteLine("  sent: " + url + " " + string.Join("&", form.fields));
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		UnityAction calls;
		public void AddListener(UnityAction call) { calls += call; }
		public void Invoke() { calls?.Invoke(); }
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Color color = new Color(1f, 1f, 1f);
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) { Host.loaded_scene = sceneName; }
	}
}
