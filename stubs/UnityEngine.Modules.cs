// Stand-in for the game engine's modules (UnityEngine): physics bodies, renderers, particles, audio,
// the Java bridge, the application, input, camera, screen and time, with only the members that the
// game's scripts call. The renderer and the device are not rebuilt: nothing is drawn or heard, input
// holds the values that the host sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public enum ForceMode { Impulse }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;

		public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
	}

	public class Collider : Component {
	}

	public class Material {
		public Color color = new Color(1, 1, 1);
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material() { }
		internal Material(Material source) {
			color = source.color;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string name, Color value) => colors[name] = value;
	}

	public class Renderer : Component {
		public Material material = new Material();

		internal override Object Copy() {
			var copy = (Renderer)base.Copy();
			copy.material = new Material(material);
			return copy;
		}
	}

	public class Mesh : Object {
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;

		// Nothing is drawn, so there are no bounds or normals to keep.
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class ParticleSystem : Component {
		float speed, lifetime = 1f;

		public MainModule main => new MainModule(this);

		public struct MainModule {
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) => this.system = system;
			public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value.constant; }
			public MinMaxCurve startLifetime { get => system.lifetime; set => system.lifetime = value.constant; }
		}

		public struct MinMaxCurve {
			public float constant;
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
		}
	}

	public class AudioClip : Object {
		public readonly float length;

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	// Stops playing when its clip has run its length (in game time), unless it loops. Nothing is heard:
	// playing a clip is printed.
	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		double startedAt = double.NaN;

		public bool isPlaying => clip is not null && !double.IsNaN(startedAt) && (loop || PlayerLoop.now - startedAt < clip.length);
		public void Play() {
			startedAt = PlayerLoop.now;
			if (clip is not null) Console.WriteLine("audio: " + clip.name + " plays");
		}
		public void Stop() => startedAt = double.NaN;
	}

	// The Java bridge reaches, by the same full name, a C# class of stubs/.
	public class AndroidJavaObject {
		internal readonly object instance;

		internal AndroidJavaObject(object instance) => this.instance = instance;
		public AndroidJavaObject(string className, params object[] args) : this(Activator.CreateInstance(Class(className), Unwrap(args))) { }

		public void Call(string methodName, params object[] args) => Invoke(methodName, args);
		public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

		object Invoke(string methodName, object[] args) => instance.GetType().GetMethod(methodName).Invoke(instance, Unwrap(args));

		internal static Type Class(string className) => typeof(AndroidJavaObject).Assembly.GetType(className, true);
		static object[] Unwrap(object[] args) => Array.ConvertAll(args, a => a is AndroidJavaObject o ? o.instance : a);
	}

	public class AndroidJavaClass {
		readonly Type type;

		public AndroidJavaClass(string className) => type = AndroidJavaObject.Class(className);

		public T GetStatic<T>(string fieldName) {
			object value = type.GetField(fieldName).GetValue(null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(value) : (T)value;
		}
	}

	public static class Application {
		// A real writable folder; the host can point it elsewhere.
		public static string persistentDataPath = Directory.CreateDirectory(
			Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Topple")).FullName;
		public static readonly string version = typeof(Application).Assembly.GetName().Version.ToString(2);

		// There is no browser: the address is printed.
		public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position;
	}

	// Holds the values that the host sets.
	public static class Input {
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration;

		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
	}

	public class Camera : Behaviour {
		public float aspect = 16f / 9f;
		public int pixelWidth = 1920;

		// The camera of the object tagged "MainCamera".
		public static Camera main => PlayerLoop.objects.Find(o => o.CompareTag("MainCamera") && o.activeInHierarchy)?.GetComponent<Camera>();
	}

	public class Canvas : Behaviour {
	}

	public static class Screen {
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Time {
		public static float time => (float)PlayerLoop.now;
		public static float timeScale = 1f;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}
}

namespace UnityEngine.SceneManagement {
}
