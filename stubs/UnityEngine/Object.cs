// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// MonoBehaviour and the coroutine yield instructions. Plain objects, no renderer; Engine.cs runs
// their messages and coroutines frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		internal virtual bool IsDead { get { return destroyed; } }

		// Destroyed objects compare equal to null and convert to false, as in the engine.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.IsDead;
			bool bNull = (object)b == null || b.IsDead;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>The object itself, or the one a component sits on.</summary>
		static GameObject Owner(Object obj) { return obj as GameObject ?? ((Component)obj).gameObject; }

		/// <summary>
		/// Returns the cloned GameObject even when a component is passed in, where Unity returns
		/// the matching component on the copy.
		/// </summary>
		public static Object Instantiate(Object original) {
			GameObject source = Owner(original);
			return Engine.Clone(source, source.transform.position, source.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Clone(Owner(original), position, rotation);
		}

		/// <summary>
		/// Only a GameObject is queued, so destroying a component does nothing here, while Unity
		/// removes that component from its object.
		/// </summary>
		public static void Destroy(Object obj) {
			GameObject go = obj as GameObject;
			if (go != null) Engine.toDestroy.Add(go);
		}

		public static void DontDestroyOnLoad(Object obj) {
			Owner(obj).persistent = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool persistent;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Engine.Activated(this);
			else if (was && !activeInHierarchy) Engine.Deactivated();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : class {
			foreach (Component c in components) {
				T t = c as T;
				if (t != null) return t;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// An undefined tag just gives an empty array here, unlike Unity, which throws for a
			// tag that is not defined.
			return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		internal override bool IsDead { get { return gameObject == null || gameObject.destroyed; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	/// <summary>2D stand-in: position adds up the parents' positions; rotation and scale stay local.</summary>
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>Keeps the local position, as SetParent(parent, false) does.</summary>
		public void SetParent(Transform newParent) {
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public void Translate(Vector3 translation) { position += translation; }
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopCoroutine(this, methodName); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object waitingOn;
		internal int frame;
		internal float until;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform { }
}
