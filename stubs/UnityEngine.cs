// Stand-in for the game engine (UnityEngine): its object model and player loop. The engine is not
// rebuilt; this holds only the members that the game's scripts call, and PlayerLoop, the stand-in's
// own call with which the host (example/) loads a fresh scene and runs frames. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		static int lastId;
		int id = ++lastId;
		string objectName;

		public virtual string name { get => objectName; set => objectName = value; }
		internal virtual bool isDestroyed => false;

		public int GetInstanceID() => id;

		// A destroyed object compares equal to null, as the engine's objects do.
		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.isDestroyed, bNull = b is null || b.isDestroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => id;

		internal virtual Object Copy() {
			Object copy = (Object)MemberwiseClone();
			copy.id = ++lastId;
			return copy;
		}

		// Copies the whole GameObject and returns the copy's counterpart of what was passed.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var copies = new Dictionary<Object, Object>();
			source.Clone(copies);
			return (T)copies[original];
		}

		/// <summary>
		/// Only GameObjects can be destroyed here: passing a component throws an
		/// InvalidCastException, whereas Unity removes just that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) => PlayerLoop.destroys.Add(((GameObject)obj, PlayerLoop.now + t));
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool destroyed;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] components) {
			this.name = name;
			Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
			foreach (Type type in components)
				if (type != typeof(RectTransform)) Attach((Component)Activator.CreateInstance(type));
			PlayerLoop.objects.Add(this);
		}

		internal override bool isDestroyed => destroyed;
		public GameObject gameObject => this;
		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes, and no OnEnable or OnDisable is sent, unlike in Unity.
		/// </summary>
		public void SetActive(bool value) => active = value;
		public bool CompareTag(string tag) => this.tag == tag;

		public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T found) return found;
			return default;
		}

		/// <summary>
		/// Inactive children are searched too, whereas Unity's default call skips inactive objects.
		/// </summary>
		public T GetComponentInChildren<T>() {
			T found = GetComponent<T>();
			for (int i = 0; found == null && i < transform.childCount; i++)
				found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
			return found;
		}

		public static GameObject Find(string name) => PlayerLoop.objects.Find(o => o.name == name && o.activeInHierarchy);

		Component Attach(Component c) {
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b) PlayerLoop.behaviours.Add(b);
			return c;
		}

		internal GameObject Clone(Dictionary<Object, Object> copies) {
			// The copy keeps the original's name, whereas Unity adds "(Clone)".
			var copy = new GameObject(name) { tag = tag, active = active };
			copy.components.Clear();
			copies[this] = copy;
			foreach (Component c in components) copies[c] = copy.Attach((Component)c.Copy());
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Clone(copies).transform.parent = copy.transform;
			return copy;
		}

		internal void DestroyNow() {
			if (destroyed) return;
			transform.parent = null;
			MarkDestroyed();
		}

		void MarkDestroyed() {
			destroyed = true;
			foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		internal override bool isDestroyed => gameObject.destroyed;

		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 euler;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the local values.
		public Transform parent {
			get => parentTransform;
			// Unity's setter keeps the world position instead and changes the local values.
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 localEulerAngles {
			get => new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z));
			set => euler = value;
		}
		public Quaternion localRotation {
			get => Quaternion.Euler(euler.x, euler.y, euler.z);
			set => euler = value.euler;
		}

		public void Rotate(Vector3 eulers) => euler += eulers;
		public void Translate(Vector3 translation) => localPosition += translation;

		/// <summary>
		/// This adds up local positions only, with no parent rotation or scale, unlike Unity.
		/// </summary>
		internal Vector3 position => parentTransform is null ? localPosition : parentTransform.position + localPosition;

		static float Wrap(float angle) => (angle % 360f + 360f) % 360f;

		internal override Object Copy() {
			var copy = (Transform)base.Copy();
			copy.children = new List<Transform>();
			copy.parentTransform = null;
			return copy;
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		List<(IEnumerator routine, double resumeAt)> coroutines = new List<(IEnumerator, double)>();
		List<(string method, double due, float rate)> invokes = new List<(string, double, float)>();

		// Runs the routine to its first yield at once.
		public void StartCoroutine(IEnumerator routine) {
			if (routine.MoveNext())
				coroutines.Add((routine, PlayerLoop.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
		}

		public void StopCoroutine(IEnumerator routine) => coroutines.RemoveAll(c => c.routine == routine);

		public void Invoke(string methodName, float time) => invokes.Add((methodName, PlayerLoop.now + time, 0f));

		// Each call adds one more.
		public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, PlayerLoop.now + time, repeatRate));

		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.method == methodName);

		public static void print(object message) => Debug.Log(message);

		internal void RunCoroutines() {
			foreach (var c in coroutines.ToArray())
				if (PlayerLoop.IsDue(c.resumeAt) && coroutines.Remove(c)) StartCoroutine(c.routine);
		}

		internal void RunInvokes() {
			foreach (var i in invokes.ToArray())
				if (PlayerLoop.IsDue(i.due) && invokes.Remove(i)) {
					if (i.rate > 0) invokes.Add((i.method, i.due + i.rate, i.rate));
					PlayerLoop.Send(this, i.method);
				}
		}

		internal override Object Copy() {
			var copy = (MonoBehaviour)base.Copy();
			copy.started = false;
			copy.coroutines = new List<(IEnumerator, double)>();
			copy.invokes = new List<(string, double, float)>();
			return copy;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	/// <summary>
	/// The stand-in's own call for the host: Reset loads an empty scene, RunFrame runs one frame of
	/// 0.02 s of game time (times Time.timeScale) on the behaviours of active objects.
	/// </summary>
	public static class PlayerLoop {
		public const float frameTime = 0.02f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<(GameObject target, double at)> destroys = new List<(GameObject, double)>();
		internal static double now;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static void Reset() {
			objects.Clear();
			behaviours.Clear();
			destroys.Clear();
			touching.Clear();
			now = 0;
			Time.timeScale = 1f;
			Input.axes.Clear();
			Input.touches.Clear();
			Input.acceleration = Vector3.zero;
			com.tallaza.soundsfx.SoundSFX.played.Clear();
			GoogleMobileAds.Api.MobileAds.Reset();
			Purchasing.UnityPurchasing.storeReady = true;
			Purchasing.UnityPurchasing.nextPurchasePaid = false;
		}

		public static void RunFrame() {
			MonoBehaviour[] live = behaviours.FindAll(Runs).ToArray();
			foreach (MonoBehaviour b in live)
				if (!b.started) {
					b.started = true;
					// Start is the first message sent, with no Awake or OnEnable, which Unity
					// sends earlier.
					Send(b, "Start");
				}
			if (Time.timeScale > 0) {
				now += frameTime * Time.timeScale;
				Each(live, b => Send(b, "FixedUpdate"));
				PhysicsStep(frameTime * Time.timeScale);
			}
			Each(live, b => Send(b, "Update"));
			Each(live, b => b.RunCoroutines());
			Each(live, b => b.RunInvokes());
			Each(live, b => Send(b, "LateUpdate"));
			foreach (var d in destroys.ToArray())
				if (IsDue(d.at) && destroys.Remove(d)) d.target.DestroyNow();
			// Objects are destroyed only here, so the lists hold none during a frame.
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
		}

		internal static bool IsDue(double at) => at <= now + 1e-6;

		static bool Runs(MonoBehaviour b) => b.gameObject.activeInHierarchy;

		static void Each(MonoBehaviour[] live, Action<MonoBehaviour> call) {
			foreach (MonoBehaviour b in live)
				if (b.started && Runs(b)) call(b);
		}

		// Messages are found by name, private ones too, as the engine does; an exception is logged.
		internal static void Send(MonoBehaviour b, string message, params object[] args) {
			if (!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
				messages[(b.GetType(), message)] = method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				method?.Invoke(b, method.GetParameters().Length == 0 ? null : args);
			} catch (TargetInvocationException e) {
				Debug.Log(e.InnerException);
			}
		}

		// Bodies move by their velocity; two colliders that start to overlap (boxes from position
		// and scale) each get OnTriggerEnter once.
		static void PhysicsStep(float dt) {
			var colliders = new List<Collider>();
			foreach (GameObject o in objects) {
				if (!o.activeInHierarchy) continue;
				Rigidbody body = o.GetComponent<Rigidbody>();
				if (body is not null) {
					if (body.useGravity) body.velocity += new Vector3(0, -9.81f * dt, 0);
					o.transform.localPosition += body.velocity * dt;
				}
				Collider collider = o.GetComponent<Collider>();
				if (collider is not null) colliders.Add(collider);
			}
			var overlapping = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					// Any overlap raises only OnTriggerEnter, whatever the colliders are. Unlike
					// Unity's physics, bodies pass through each other, boxes ignore rotation, and
					// no exit or stay message is sent.
					if (a.GetComponent<Rigidbody>() is null && b.GetComponent<Rigidbody>() is null || !Overlap(a.transform, b.transform)) continue;
					overlapping.Add((a, b));
					if (touching.Contains((a, b))) continue;
					Trigger(a, b);
					Trigger(b, a);
				}
			touching = overlapping;
		}

		static bool Overlap(Transform a, Transform b) {
			Vector3 pa = a.position, pb = b.position, sa = a.localScale, sb = b.localScale;
			return Math.Abs(pa.x - pb.x) < (Math.Abs(sa.x) + Math.Abs(sb.x)) / 2
				&& Math.Abs(pa.y - pb.y) < (Math.Abs(sa.y) + Math.Abs(sb.y)) / 2
				&& Math.Abs(pa.z - pb.z) < (Math.Abs(sa.z) + Math.Abs(sb.z)) / 2;
		}

		static void Trigger(Collider self, Collider other) {
			foreach (Component c in self.gameObject.components.ToArray())
				if (c is MonoBehaviour b) Send(b, "OnTriggerEnter", other);
		}
	}
}
