/*
 * Gives one touch API over real touches on devices and a single mouse-simulated touch in the
 * editor, plus a pinch delta from two fingers or the scroll wheel. Initialise adds an
 * InputManagerUpdater object that calls Update each frame. Update computes the pinch delta and
 * rebuilds the simulated touch, which the static queries then read, so without it editor touches
 * and the pinch value go stale.
 */
using UnityEngine;
using System.Linq;

namespace GarviRio
{
	public class InputManager
	{
		public class Touch
		{
			public Vector2 deltaPosition { get; private set; }
			public float deltaTime { get; private set; }
			public int fingerId { get; private set; }		
			public TouchPhase phase { get; private set; }
			public Vector2 position { get; private set; }
			public int tapCount { get; private set; }
			
			public Touch(Vector2 position, float deltaTime, Vector2 deltaPosition, int fingerId, TouchPhase phase, int tapCount)
			{
				this.position = position;
				this.deltaTime = deltaTime;
				this.deltaPosition = deltaPosition;
				this.fingerId = fingerId;
				this.phase = phase;
				this.tapCount = tapCount;
			}
		
			public Touch(UnityEngine.Touch touch)
			{
				this.position = touch.position;
				this.deltaTime = touch.deltaTime;
				this.deltaPosition = touch.deltaPosition;
				this.fingerId = touch.fingerId;
				this.phase = touch.phase;
				this.tapCount = touch.tapCount;
			}
		}
		
		protected static float mouseDt = 0.0f;
		protected static TouchPhase mouseTouchPhase;
		protected static Vector2 lastMousePosition;
		protected static Touch simulatedTouch;
		protected static float pinchDistance;
		protected static float pinchDelta;
		
		public static void Initialise()
		{
			// Creates the updater only if none exists, so repeated calls still leave one.
			if(UnityEngine.GameObject.FindObjectOfType(typeof(InputManagerUpdater)) == null)
			{
				var go = new GameObject("InputUpdater", typeof(InputManagerUpdater));
			}
		}
		
		public static void Update(float deltaTime)
		{
			pinchDelta = 0.0f;
			
			if(TouchAvailable)
			{
				// The first frame of a pinch only records the distance; 100 px then 110 px on the
				// next frame gives a delta of 10. Any other finger count clears the distance so
				// the next pinch starts fresh.
				if(UnityEngine.Input.touchCount == 2)
				{
					var twoTouches = new UnityEngine.Touch[] {
						UnityEngine.Input.GetTouch(0),
						UnityEngine.Input.GetTouch(1)
					};

					// A frame where either finger began or ended keeps the stored distance but
					// reports no delta.
					if((twoTouches[0].phase == TouchPhase.Moved || twoTouches[0].phase == TouchPhase.Stationary) && 
					    (twoTouches[1].phase == TouchPhase.Moved || twoTouches[1].phase == TouchPhase.Stationary))
					{
						float dist = (twoTouches[0].position - twoTouches[1].position).magnitude;
						
						if(pinchDistance != 0.0f)
						{
							pinchDelta = dist - pinchDistance;
						}
						
						pinchDistance = dist;
					}
				}
				else
				{
					pinchDistance = 0.0f;
					pinchDelta = 0.0f;
				}
			}
			else
			{
				Vector2 deltaPosition = Vector2.zero;
				Vector2 currentMousePosition = (Vector2)UnityEngine.Input.mousePosition;
				
				// Mouse wheel for fake pinch-pan!
				pinchDelta = Input.GetAxis("Mouse ScrollWheel") * 80.0f;
			
				if(UnityEngine.Input.GetMouseButtonDown(0))
				{
					mouseDt = 0.0f;
					deltaPosition = Vector2.zero;
					mouseTouchPhase = TouchPhase.Began;
				}
				else if(UnityEngine.Input.GetMouseButton(0))
				{
					// For the simulated touch, deltaTime is the time held since the press, not
					// since the last frame.
					mouseDt += deltaTime;
					deltaPosition = currentMousePosition - lastMousePosition;
					if(deltaPosition.magnitude > 0.0f)
						mouseTouchPhase = TouchPhase.Moved;
					else
						mouseTouchPhase = TouchPhase.Stationary;
				}
				else
				{
					// On release the previous simulated touch is left as it was, so its phase
					// stays Began, Moved or Stationary and never becomes Ended.
					return;
				}

				lastMousePosition = currentMousePosition;
				
				simulatedTouch = new Touch(currentMousePosition, mouseDt, deltaPosition, 0, mouseTouchPhase, 0);
			
			}
		}

		private static bool TouchAvailable
		{
			get { return !Application.isEditor; }
		}

		public static int touchCount
		{
			get
			{
				if(TouchAvailable)
					return UnityEngine.Input.touchCount;
				else
				{
					if(Input.GetMouseButton(0))
						return 1;
					else
						return 0;
				}
			}
		}
		
		public static Touch GetTouch(int index)
		{
			if(TouchAvailable)
			{
				return new Touch(UnityEngine.Input.GetTouch(index));
			}
			else
			{
				// The index is ignored in the editor, and the result is null until the mouse has
				// first been pressed.
				return simulatedTouch;
			}
		}
		
		public static Touch[] GetAllTouches()
		{
			if(TouchAvailable)
			{
				return UnityEngine.Input.touches.Select(t => new Touch(t)).ToArray();
			}
			else
			{
				return touchCount > 0 ? new Touch[] {simulatedTouch} : new Touch[0];
			}
		}

		public static bool AnyTouchesWithin(Rect touchRect)
		{
			// A limit of 99 seconds in effect lifts the deltaTime filter.
			return AnyTouchesWithin(touchRect, 99.0f);
		}

		public static bool AnyTouchesWithin(Rect touchRect, float minDeltaTime)
		{
			for(int x = 0; x < touchCount; x++)
			{
				var tch = GetTouch(x);
				
				if(tch.deltaTime < minDeltaTime && IsTouchWithin(tch, touchRect))
				{
					return true;
				}
			}
			
			return false;	
		}

		public static bool IsTouchWithin(Touch touch, Rect touchRect)
		{
			var tchPos = touch.position;
			// Touch positions are measured from the bottom-left of the screen; flipping y matches
			// a rect measured from the top, as GUI rects are.
			tchPos.y = Screen.height - tchPos.y;
			return touchRect.Contains(tchPos);
		}

		public static bool IsHeldWithin(Rect touchRect)
		{
			if(TouchAvailable)
			{
				foreach(var touch in UnityEngine.Input.touches)
				{
					// Ended touches don't count as held.
					if(touch.phase != TouchPhase.Ended)
					{
						var slotTouchPos = touch.position;
						slotTouchPos.y = Screen.height - slotTouchPos.y;
						if(touchRect.Contains(slotTouchPos))
							return true;
					}
				}
				
				return false;
			}
			else
			{
				return AnyTouchesWithin(touchRect);
			}
		}

		public static float GetPinchDelta()
		{
			return pinchDelta;
		}
	};
}
