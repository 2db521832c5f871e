// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour with coroutines. Only the members that src/ and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		// The objects of the running scene; prefab templates are not in it.
		internal static readonly List<Object> live = new List<Object>();
		internal bool destroyed;
		private string objectName;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		internal void Register() {
			lock (live) live.Add(this);
		}

		internal virtual void OnDestroyed() {
			destroyed = true;
			lock (live) live.Remove(this);
		}

		public static Object FindObjectOfType(Type type) {
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static Object[] FindObjectsOfType(Type type) {
			lock (live) return live.Where(o => type.IsInstanceOfType(o)).ToArray();
		}

		public static void Destroy(Object obj) {
			DestroyImmediate(obj);
		}

		public static void DestroyImmediate(Object obj) {
			if (obj != null) obj.OnDestroyed();
		}

		// One scene is ever loaded, so nothing is unloaded.
		public static void DontDestroyOnLoad(Object target) {
		}

		// Builds a live copy of a GameObject: names, children and component types; then each
		// component's public fields are wired to the descendants named like them (see Wire).
		public static Object Instantiate(Object original) {
			GameObject copy = Clone((GameObject)original);
			foreach (Component c in copy.GetComponentsInChildren<Component>()) Wire(c);
			return copy;
		}

		private static GameObject Clone(GameObject original) {
			GameObject copy = new GameObject(original.name);
			foreach (Component c in original.components.Where(c => !(c is Transform))) copy.AddComponent(c.GetType());
			foreach (Transform child in original.transform.children) Clone(child.gameObject).transform.parent = copy.transform;
			return copy;
		}

		// A Component field gets that component of the descendant named like the field; a List<T>
		// field gets the T of each child of that descendant.
		private static void Wire(Component c) {
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				GameObject holder = c.transform.FindDescendant(f.Name);
				if (holder == null) continue;
				if (typeof(Component).IsAssignableFrom(f.FieldType)) {
					f.SetValue(c, holder.GetComponent(f.FieldType));
				} else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
					IList list = (IList)Activator.CreateInstance(f.FieldType);
					foreach (Transform child in holder.transform.children) list.Add(child.gameObject.GetComponent(f.FieldType.GetGenericArguments()[0]));
					f.SetValue(c, list);
				}
			}
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool isLive;
		public readonly Transform transform;

		public GameObject(string name = "New Game Object") : this(name, true) {
		}

		internal GameObject(string name, bool isLive) {
			this.name = name;
			this.isLive = isLive;
			if (isLive) Register();
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		// Creates the component (also through a private constructor) and calls its Awake at once.
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (isLive) {
				c.Register();
				c.SendMessage("Awake");
			}
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public Component GetComponent(Type type) {
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		// Depth first, this object's own components first.
		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>(components.OfType<T>());
			foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}

		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls the named method on every component that has one.
		public void SendMessage(string methodName, object value = null) {
			foreach (Component c in components.ToArray()) c.SendMessage(methodName, value);
		}

		public static GameObject Find(string name) {
			return FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().FirstOrDefault(g => g.name == name);
		}

		internal override void OnDestroyed() {
			foreach (Transform child in transform.children.ToArray()) child.gameObject.OnDestroyed();
			foreach (Component c in components.ToArray()) c.OnDestroyed();
			base.OnDestroyed();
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

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName, object value = null) {
			for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (m != null) {
					m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
					return;
				}
			}
		}

		internal override void OnDestroyed() {
			gameObject.components.Remove(this);
			base.OnDestroyed();
		}
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		// The first descendant, depth first, with that name.
		internal GameObject FindDescendant(string name) {
			foreach (Transform child in children) {
				GameObject found = child.name == name ? child.gameObject : child.FindDescendant(name);
				if (found != null) return found;
			}
			return null;
		}

		internal override void OnDestroyed() {
			parent = null;
			base.OnDestroyed();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		// Runs the routine at once up to its first yield; the frame loop resumes it.
		public void StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine(routine);
			coroutines.Add(c);
			c.Step();
		}

		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in coroutines.Where(c => c.routine == routine)) c.stopped = true;
		}

		public void StopAllCoroutines() {
			foreach (Coroutine c in coroutines) c.stopped = true;
		}

		public static void print(object message) {
			Console.WriteLine(message);
		}

		internal override void OnDestroyed() {
			StopAllCoroutines();
			base.OnDestroyed();
		}
	}

	internal sealed class Coroutine {
		internal readonly IEnumerator routine;
		internal bool stopped;
		private float wakeAt;
		private int lastFrame = -1;

		internal Coroutine(IEnumerator routine) {
			this.routine = routine;
		}

		internal bool Due {
			get { return !stopped && lastFrame != Player.frame && wakeAt <= Time.realtimeSinceStartup; }
		}

		// Advances to the next yield: null waits a frame, WaitForSeconds that long.
		internal void Step() {
			lastFrame = Player.frame;
			if (!routine.MoveNext()) {
				stopped = true;
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			wakeAt = wait == null ? 0 : Time.realtimeSinceStartup + wait.seconds;
		}
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
