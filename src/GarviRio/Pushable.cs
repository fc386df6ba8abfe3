using UnityEngine;

namespace GarviRio
{
	/// <summary>
	/// A block that moves a set distance with BeginPush, then drops until a downward ray finds
	/// ground. Its states are Idle, Moving and Fall.
	/// </summary>
	public class Pushable : MonoBehaviour {
        public float height = 1; //The height of the object in world space.
        public float fallSpeed = 3.0f;
        
        public LayerMask groundCastLayers;

        protected StateMachine _stateMachine;
        
        protected bool _triggerPush;
        
        protected Vector3 _pushTarget;
        protected float _pushSpeed;
        
        protected Vector3 _velocity;
        
        protected float _groundHeight;
        protected bool _isOnGround;
		
		#region MonoBehaviour

		protected void Start ()
        {
            _groundHeight = 0;
            
            _stateMachine = new StateMachine(this, "Idle");
        }
        
        protected void Update ()
        {
            _stateMachine.Update(Time.deltaTime);
        }
		
		#endregion
		
		#region Public Interface
        
        /// <summary>
        /// IsMoving this instance.
        /// 
        /// Is the object currently being moved by a pushing action.
        /// </summary>
        /// <returns>
        /// True if the object is being pushed, false if it isnt.
        /// </returns>
        public bool IsMoving()
        {
            return _stateMachine.CurrentState == "Moving";
        }
		
		/// <summary>
		/// Determines whether this instance can be pushed. This is done by firing
        /// a raycast from the center of the object in the push direction and observing
        /// the hit distance.
		/// </summary>
		/// <returns>
		/// True if the object can be pushed, false if it  can't.
		/// </returns>
		public bool CanBePushed(Vector3 pushDirection, float length)
		{
			// Only an idle object can start a push.
			if(_stateMachine.CurrentState != "Idle")
				return false;

            Vector3 pos = transform.position;
            pos.y += 0.5f;

            Ray checkRay = new Ray(pos, pushDirection * length);
			RaycastHit hit;
			if(UnityEngine.Physics.Raycast(checkRay, out hit, 1.0f) == true)
			{
				float distance = hit.distance - (0.5f);
				
				if(distance < 0.5f)
                {
					return false;
                }
			}
			
			return true;
		}
		
		/// <summary>
		/// Starts the push.
		/// 
		/// Sets up the pushing state, preparing the object to be moved the given
		/// distance in the specified direction
		/// </summary>
		/// <param name='pushDirection'>
		/// Direction to push in
		/// </param>
		/// <param name='length'>
		/// The distance the object should move
		/// </param>
		/// <param name='speed'>
		/// The speed the object should move at per second
		/// </param>
		public void BeginPush(Vector3 pushDirection, float length, float speed)
        {
			// The target is stored at once, but the move only starts when the Idle update sees the
			// flag.
			_triggerPush = true;
			// The target is fixed from the position at call time. For example, from (0,0,0),
			// pushing along +x by 2 targets (2,0,0).
			_pushTarget = transform.position + pushDirection * length;
			_pushSpeed = speed;
        }

		#endregion
		
		#region Local Functions
		
		/// <summary>
		/// Does the trace for setting the pushables height from the ground
		/// </summary>
		/// <returns>
		/// True if the object is on the ground, false otherwise
		/// </returns>
		protected bool UpdateGroundRay()
        {
            Vector3 pos = transform.position;
            // The ray starts at the top of the object so it begins above the surface it rests on.
            pos.y += height;

            Ray groundRay = new Ray(pos, Vector3.down);
            
            // This sentinel stands for no hit within 3 units, so _isOnGround becomes false.
            _groundHeight = 9999.0f;
            
            //Find the surface under the pushable
            RaycastHit hit;
            if(UnityEngine.Physics.Raycast(groundRay, out hit, 3.0f, groundCastLayers.value))
            {
                // This is the distance from the base down to the hit. With a height of 1, a hit at
                // 1.05 gives 0.05, which counts as on the ground.
                _groundHeight = hit.distance - height;    
            }
            
            _isOnGround = _groundHeight < 0.1f;
            
            return _isOnGround;
        }
		
		#endregion

		#region Pushable State Machine (Idle, Moving, Fall)
		
        //Idle State
        public void OnIdleStateEnter()
        {
			// Clearing the flag on entry drops any push requested before this state began.
			_triggerPush = false;
        }
        public void OnIdleStateUpdate(float deltaTime)
        {
			if(_triggerPush)
			{
				_stateMachine.ChangeState("Moving");
			}
        }
        public void OnIdleStateExit()
        {
			
        }
        
        //Moving State
        public void OnMovingStateEnter()
        {
			_triggerPush = false;
        }
        public void OnMovingStateUpdate(float deltaTime)
        {
            
            Vector3 pos = transform.position;
            
            // Moves at constant speed straight toward the target, with no easing.
            pos += (_pushTarget - pos).normalized * _pushSpeed * deltaTime;
			
            transform.position = pos;
            
            // Arrival means being within one step. The position is not snapped, so it can end up
            // short of the target by less than a step.
            if(Vector3.Distance(pos, _pushTarget) < (_pushSpeed * deltaTime))
            {
                Debug.Log("Pushable - Reached Target");
                
                // The landing spot decides between Idle and Fall.
                if(UpdateGroundRay())
                {
                    _stateMachine.ChangeState("Idle");
                }
                else
                {
                    _stateMachine.ChangeState("Fall");
                }
            }
        }
        public void OnMovingStateExit()
        {
			
        }
        
        //Fall State
        public void OnFallStateEnter()
        {
            _triggerPush = false;
        }
        public void OnFallStateUpdate(float deltaTime)
        {
            Vector3 pos = transform.position;
            
            // Falls at a constant speed with no acceleration.
            pos.y -= (fallSpeed * deltaTime);
            transform.position = pos;

            if(UpdateGroundRay())
            {
                // A negative _groundHeight means the step sank below the surface. Subtracting it
                // lifts the object back up, so -0.04 raises it by 0.04.
                transform.position = pos - Vector3.up * (_groundHeight);
                _stateMachine.ChangeState("Idle");
            }
        }

        public void OnFallStateExit()
        {
        }

        #endregion
    }
}
