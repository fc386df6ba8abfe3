// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform, the coroutine yield types and the script
// attributes. Transform keeps a hierarchy of local position, rotation and scale, and answers world values from it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && !destroyed && gameObject.activeInHierarchy) Host.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent != null ? _parent.TransformPoint(localPosition) : localPosition; }
			set { localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return _parent != null ? _parent.rotation * localRotation : localRotation; }
			set { localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}

		public Vector3 lossyScale { get { return _parent != null ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		// Like Unity 4: setting the parent keeps the world position, rotation and scale.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 world = position, scale = lossyScale;
				Quaternion worldRotation = rotation;
				if ((object)_parent != null) _parent.children.Remove(this);
				_parent = value;
				if ((object)value != null) value.children.Add(this);
				position = world;
				rotation = worldRotation;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
			}
		}

		static float Divide(float a, float b) { return b != 0 ? a / b : a; }

		internal void Detach()
		{
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = null;
		}

		public int childCount { get { return children.Count; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent != null ? _parent.TransformPoint(q) : q;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = Quaternion.Inverse(localRotation) * ((_parent != null ? _parent.InverseTransformPoint(p) : p) - localPosition);
			return new Vector3(Divide(q.x, localScale.x), Divide(q.y, localScale.y), Divide(q.z, localScale.z));
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
				if (child.name == name) return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, atEndOfFrame;
		internal int resumeFrame;
		internal float resumeTime;
		internal Coroutine waitFor;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type[] types;

		public RequireComponent(Type type) { types = new Type[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new Type[] { type, type2 }; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string name) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
