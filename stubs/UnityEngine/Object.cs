// Stand-in for the Unity engine's scene graph (UnityEngine.Object, GameObject, Component,
// MonoBehaviour, Transform). The engine is not rebuilt: this holds the state that src/ reads
// and the few run-time services (lifecycle, coroutines, Instantiate, Destroy) the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Takes effect at once here; Unity finishes a destruction at the end of the current frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if ((object)o == null)
				return;
			GameObject go = o as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray())
					Destroy(child.gameObject);
				go.transform.parent = null;
				GameObject.all.Remove(go);
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			else if (o is Component) {
				((Component)o).gameObject.components.Remove((Component)o);
			}
			o.destroyed = true;
		}

		/// <summary>A deep copy of a GameObject: its children and its components, whose public
		/// fields are copied, with references inside the copied tree pointed at the copies.</summary>
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			// Every copy keeps its name here; Unity appends "(Clone)" to the root copy's name.
			GameObject copy = go.CloneTree(map, null);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			if (original is GameObject)
				return copy;
			return (Object)map[original];
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			object mapped;
			if (v != null && map.TryGetValue(v, out mapped))
				return mapped;
			Array a = v as Array;
			if (a != null) {
				Array copy = (Array)a.Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++)
						copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			return v;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		private bool active = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") {}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag here; Unity also calls OnEnable or OnDisable on the object's scripts.
		/// </summary>
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public static GameObject Find(string name)
		{
			// Compares the whole name only; Unity also takes a path such as "a/b".
			foreach (GameObject go in all)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		internal GameObject CloneTree(Dictionary<object, object> map, Transform parent)
		{
			GameObject copy = new GameObject(name);
			copy.layer = layer;
			copy.tag = tag;
			copy.active = active;
			map[this] = copy;
			map[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.parentTransform = parent;
			if (parent != null)
				parent.children.Add(copy.transform);
			foreach (Component c in components)
				if (!(c is Transform)) {
					Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
					map[c] = cc;
				}
			foreach (Transform child in transform.children)
				child.gameObject.CloneTree(map, copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal Stack<IEnumerator> routine = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal float resumeAt;
	}

	public class MonoBehaviour : Behaviour
	{
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.routine.Push(routine);
			if (Step(c))
				coroutines.Add(c);
			return c;
		}

		/// <summary>Runs a coroutine up to its next yield; false once it has ended.</summary>
		internal static bool Step(Coroutine c)
		{
			while (c.routine.Count > 0) {
				IEnumerator top = c.routine.Peek();
				if (!top.MoveNext()) {
					c.routine.Pop();
					continue;
				}
				WaitForSeconds wait = top.Current as WaitForSeconds;
				if (top.Current is IEnumerator)
					c.routine.Push((IEnumerator)top.Current);
				else {
					c.resumeAt = Time.time + (wait != null ? wait.seconds : 0f);
					return true;
				}
			}
			return false;
		}
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles {
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Transform Find(string name)
		{
			// Matches direct children by name only; Unity also follows a path such as "a/b".
			foreach (Transform child in children)
				if (child.gameObject.name == name)
					return child;
			return null;
		}

		public void Translate(float x, float y, float z) { Translate(x, y, z, Space.Self); }

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			Vector3 v = new Vector3(x, y, z);
			position = position + (relativeTo == Space.Self ? rotation * v : v);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
	}
}
