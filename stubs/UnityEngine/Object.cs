// Stand-in for Unity's Object and GameObject: destroyed objects compare equal to null, Destroy waits for the end of
// the frame, Instantiate copies a GameObject tree with its components' serialized fields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name;

		public string name
		{
			get { Component c = this as Component; return c != null && (object)c.gameObject != null ? c.gameObject.name : _name; }
			set { Component c = this as Component; if (c != null && (object)c.gameObject != null) c.gameObject.name = value; else _name = value; }
		}

		public static bool operator ==(Object x, Object y)
		{
			if ((object)x == null) return (object)y == null || y.destroyed;
			if ((object)y == null) return x.destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public static void Destroy(Object obj)
		{
			if (obj) Host.RequestDestroy(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DestroyImmediate(Object obj)
		{
			if (obj) Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			Component c = obj as Component;
			GameObject go = c != null ? c.gameObject : obj as GameObject;
			if (go != null)
			{
				Transform t = go.transform;
				while (t.parent != null) t = t.parent;
				t.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static Object Instantiate(Object original) { return Host.Clone(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, position, rotation); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Host.Active)
				if (type.IsInstanceOfType(o)) return o;
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			// Like Unity, the array's element type is the type asked for, so `as T[]` works.
			List<Object> found = new List<Object>();
			foreach (Object o in Host.Active)
				if (type.IsInstanceOfType(o)) found.Add(o);
			Object[] array = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(array);
			return array;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		Transform _transform;

		public int layer;
		internal bool _activeSelf = true, dontDestroyOnLoad;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Host.Register(this);
			_transform = (Transform)AddComponentNoAwake(typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return _transform; } }

		public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		// Like Unity: components of an inactive object get Awake when it is first activated.
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			_activeSelf = value;
			if (value && parentActive && !destroyed) Activated();
		}

		void Activated()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && !mb.awoken) Host.Awaken(mb);
			}
			foreach (Transform child in transform)
				if (child.gameObject._activeSelf) child.gameObject.Activated();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.type) == null) AddComponent(req.type);
			Component c = AddComponentNoAwake(type);
			Host.Awaken(c);
			return c;
		}

		internal Component AddComponentNoAwake(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Host.Register(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (!c.destroyed && c is T) found.Add((T)c);
			return found.ToArray();
		}

		/// <summary>
		/// Components on inactive child objects are included in this stub, whereas Unity's
		/// GetComponentsInChildren with no argument leaves out those on inactive GameObjects.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found) where T : Component
		{
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t)
				Collect(child, found);
		}
	}
}
