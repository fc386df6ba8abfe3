// Stand-in for Unity's Component, Behaviour, MonoBehaviour and Transform, the coroutine yield types and the script
// attributes. Transform keeps a hierarchy of local position, rotation and scale, and answers world position and rotation
// from it (scale stays local).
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
		public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting it sends no OnEnable or OnDisable in this stub, unlike Unity.
		/// </summary>
		public bool enabled { get; set; } = true;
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
		/// <summary>
		/// Write-only in this stub, unlike Unity, which also reads it back.
		/// </summary>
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

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		// Like Unity 4: setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 world = position;
				Quaternion worldRotation = rotation;
				if ((object)_parent != null) _parent.children.Remove(this);
				_parent = value;
				if ((object)value != null) value.children.Add(this);
				position = world;
				rotation = worldRotation;
			}
		}

		internal void Detach()
		{
			if ((object)_parent != null) _parent.children.Remove(this);
			_parent = null;
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// Ignores localScale at every level, as does InverseTransformPoint, unlike Unity, where
		/// both also apply scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = localPosition + localRotation * p;
			return _parent != null ? _parent.TransformPoint(q) : q;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			return Quaternion.Inverse(localRotation) * ((_parent != null ? _parent.InverseTransformPoint(p) : p) - localPosition);
		}

		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
				if (child.name == name) return child;
			return null;
		}

		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, atEndOfFrame;
		internal int resumeFrame;
		internal float resumeTime;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type type;

		public RequireComponent(Type type) { this.type = type; }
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
