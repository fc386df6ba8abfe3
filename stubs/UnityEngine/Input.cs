// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: reads the input the Host was given for this frame.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Space = 32,
		N = 110,
		UpArrow = 273,
		DownArrow = 274
	}

	// Settable so the Host's callers can describe a touch.
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		public static Touch[] touches { get { return (Touch[])Host.touches.Clone(); } }
		public static int touchCount { get { return Host.touches.Length; } }
		public static Touch GetTouch(int index) { return Host.touches[index]; }
		public static Vector3 mousePosition { get { return Host.mousePosition; } }

		public static bool GetMouseButton(int button) { return Host.held.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return Host.pressedThisFrame.Contains(button); }
		public static bool GetKey(KeyCode key) { return Host.held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Host.pressedThisFrame.Contains(key); }
		public static bool GetButton(string name) { return Host.held.Contains(name); }
		public static bool GetButtonDown(string name) { return Host.pressedThisFrame.Contains(name); }

		public static float GetAxis(string name)
		{
			float value;
			// An axis with no value gives 0 in this stub, where Unity throws an ArgumentException
			// for an axis not set up in its Input Manager.
			return Host.axes.TryGetValue(name, out value) ? value : 0f;
		}
	}
}
