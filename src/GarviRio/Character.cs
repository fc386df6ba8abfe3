using UnityEngine;

namespace GarviRio {
    public class Character : MonoBehaviour {
        // Parameters
        public string animationName;             // Name of the animation to use for the character's visual
        public float height = 1.0f;              // Height of the character
        public float width = 1.0f;               // Width of the character (side to side)
        public float accelerationOnGround = 3.0f;  // Acceleration of the character while on the ground
        public float accelerationInAir = 0.2f;    // Acceleration of the character while in the air
        public float groundFriction = 0.9f;     // How much movement is damped when on ground (0 = original velocity lost, 1 = no damping)
        public float skidFriction = 0.8f;       // How much movement is damped when skidding on ground
        public float airFriction = 0.9f;        // How much movement is damped when in the air
        public float terminalVelocity = 10.0f;  // Maximum falling speed of the character
        public float crawlSpeed = 1.0f;         // Crawl forward movement speed
        public float walkSpeed = 4.0f;          // Normal forward movement speed
        public float runSpeed = 6.0f;           // Running forward movement speed
        public float pushSpeed = 1.0f;          // pushing speed while pushing an object
        public float slideSpeed = 8.0f;         // sliding speed when on steep slopes
        public float gravity = -9.8f;           // Rate of acceleration towards the ground while falling
        public float jumpStrength = 5.0f;       // How high the character jumps
        public float doubleJumpApexThreshold = 1.0f;    // The Y speed that a character will stop being able to double jump at
        public float doubleJumpStrength = 3.0f; // How high the character can jump a second time while in the air after a normal jump
        public float wallBraceApexThreshold = 1.0f;     // The Y speed that a character will stop being able to wallbrace at
        public float wallGrabApexThreshold = 1.0f;      // The Y speed that a character will stop being able to wallgrab at
        public float climbSpeed = 2.0f;         // Climbing up/down vertical speed for a climbable
        public LayerMask forwardCastLayers;     // Which layers to consider when casting the forward ray (walls/pushables/climbables etc)
        public LayerMask groundCastLayers;      // Which layers to consider when casting the ground ray (obstacles, blocks, floors, slopes etc)
        public bool enableStateLogging = false; // Enables logging to the console as state changes, good for debugging
        public float idleMinTime = 4.0f;        // The minimum amount of time to idle for before a random idle animation is played
        public float idleMaxTime = 8.0f;        // The maximum amount of time to idle for before a random idle animation is played

        private float stopSpeed = 0.05f;  // The speed at which we consider being stopped

        // Run time
        private CharacterAnimation _characterAnimation;      // Stores and controls the characters animation from the data in the sprite sheet
        private StateMachine _stateMachine;                  // State machine that controls the current animation and general behaviour
        protected Vector3 _velocity;                         // Current velocity of the character
        protected float _groundHeight;                       // The height of the ground directly below the character
        protected bool _isOnGround;                          // Is the character next to the ground?
        protected bool _isOnSlope;                           // Is the character on a slope?
        protected Vector3 _movementDirection;                // The direction the character is moving/trying to move
        protected Vector3 _facingDirection;                  // The direction the character is facing
        protected Vector3 _slopeDirection;                   // The direction of the slope the character is on
        protected float _maxInAirSpeed;                      // What is the max speed we can be at for in-air manoeuvres
        protected Pushable _pushableObject;                  // Pushable object we are currently trying to push
        protected Vector3 _pushPullTarget;                   // The target for the pushable object
        protected Vector3 _pushPullOffset;                   // The offset of this character while pushing/pulling an object
        protected Climbable _climbableObject;                // The climbable object
        private string _logStateName;                        // The name of the current state to log

        // Internal:
        private int pushableLayer;          // What layer is the pushable on
        private int climbableLayer;         // What layer is a climbable on
        private float _idleTimer;           // The current time as countdown to idle
        private bool _wallBraceAvailable;   // Can we currently do a wall brace?
        private bool _doubleJumpAvailable;  // Can we currently do a double jump?

        protected void Awake() {
            pushableLayer = LayerMask.NameToLayer("Pushable");
            climbableLayer = LayerMask.NameToLayer("Climbable");
        }

        protected void Start() {
            _characterAnimation = new CharacterAnimation(animationName);
            _movementDirection = Vector3.right;
            UpdateFacingDirectionToMovement();
            InitialiseStateMachine();
        }

        protected void Update() {
            UpdateGroundRay();
            UpdateStateMachine(Time.deltaTime);
            // _facingDirection must be non-zero here; Start faces the initial movement direction.
            transform.forward = _facingDirection;  // Update the sprite rotation
            _characterAnimation.Update(Time.deltaTime);
        }

        protected void OnGUI() {
            // Draw debug information on the character so we can "see" which state the character is in
            // Note: Shitty GUI code, just for debugging
            GUI.color = Color.black;
            Vector2 pos = new Vector2(Screen.width / 2f, Screen.height - 32f);
            float width = 128.0f;
            float height = 24.0f;
            GUI.Label(new Rect(pos.x - width / 2, pos.y - height / 2, width, height), _logStateName);
        }

        protected bool CheckForJumpInput() {
            return Input.GetButtonDown("Jump");
        }

        protected float GetForwardInput() {
            // Detect if we've changed what way we're moving (only change to -1 or +1, not for inbetween)
            float movingDirection = Input.GetAxis("Horizontal");
            // Flips only on a sign change of input against the current direction; zero input keeps
            // the last direction, so releasing the stick never resets facing.
            if (movingDirection < 0 && _movementDirection.x > 0 || movingDirection > 0 && _movementDirection.x < 0) {
                _movementDirection = -_movementDirection; // flip character's moving direction
            }

            // Returns magnitude 0..1; direction is carried in _movementDirection, so callers
            // multiply the two.
            return Mathf.Abs(movingDirection);
        }

        protected bool CheckForRunInput() {
            return Input.GetButton("Run");
        }
        protected bool IsHoldingForward() {
            // Holding forward means the input side matches where the sprite faces; 0.05 is a small
            // dead zone.
            return GetForwardInput() > 0.05f && Vector3.Dot(_movementDirection, _facingDirection) > 0.0f;
        }

        protected bool IsHoldingBackward() {
            return GetForwardInput() > 0.05f && Vector3.Dot(_movementDirection, _facingDirection) < 0.0f;
        }

        protected bool IsHoldingCrouch() {
            return Input.GetButton("Crouch");
        }

        protected bool IsHoldingUp() {
            return Input.GetButton("ClimbUp");
        }

        protected void InitialiseStateMachine() {
            _logStateName = "";
            // The state machine is built with this component and an initial state name; the
            // On<State>StateEnter/Update/Exit methods below are the handlers for each name.
            _stateMachine = new StateMachine(this, "Stand");
        }

        protected void UpdateStateMachine(float deltaTime) {
            _stateMachine.Update(deltaTime);
        }

        protected void FinaliseStateMachine() {
            _stateMachine.Finalise();
        }

        protected void ChangeState(string newState) {
            _stateMachine.ChangeState(newState);
        }

        protected void LogState(string message) {
            // Optional Log State: (enable/disable through unity inspector)
            if (enableStateLogging) {
                Debug.Log(message);
            }
            // always track this last state name to display on screen
            _logStateName = message;
        }

        // ----------
        // States to animate:
        // - basic platformer character states: Stand, Walk, Run, etc
        // - wall hugs: wall hug idle, wall hug up, wall hug down
        // - push/pull
        // ----------

        // Called when we enter the Stand state
        public void OnStandStateEnter() {
            LogState("Stand");
            ChangeAnimation("Stand");

            // reset velocity to zero
            _velocity = Vector3.zero;

            // set random idle time
            _idleTimer = Random.Range(idleMinTime, idleMaxTime);
        }

        public void OnStandStateUpdate(float deltaTime) {
            // Idle Timer:
            _idleTimer -= deltaTime;

            // Apply gravity:
            UpdateGravity(deltaTime);

            // Update movement and check intersection with the ground and apply gravity:
            UpdateMovement(deltaTime, true);

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (Mathf.Abs(GetForwardInput()) > 0.01f) {
                ChangeState("Walk");
            } else if (IsHoldingCrouch()) {
                ChangeState("StandToCrouch");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if (_idleTimer <= 0.0f) {
                ChangeState("Idle");
            }
            // otherwise remain in stand
        }

        public void OnStandStateExit() {
            // do nothing
        }

        public void OnIdleStateEnter() {
            LogState("Idle");
            ChangeAnimation("Idle");

            // reset velocity to zero
            _velocity = Vector3.zero;
        }

        public void OnIdleStateUpdate(float deltaTime) {
            // Apply gravity:
            UpdateGravity(deltaTime);

            // Update movement and check intersection with the ground and apply gravity:
            UpdateMovement(deltaTime, true);

            if(CheckForSlide()) {
                ChangeState("Slide");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (Mathf.Abs(GetForwardInput()) > 0.01f) {
                ChangeState("Walk");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if (IsCurrentAnimationFinished()) {
                ChangeState("Stand");
            }
        }

        public void OnIdleStateExit() {
            // do nothing
        }

        public void OnWalkStateEnter() {
            LogState("Walk");
            ChangeAnimation("Walk");
        }

        public void OnWalkStateUpdate(float deltaTime) {
            // apply gravity
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationOnGround;

            // cap Horizontal movement velocity at walking speed
            ClampVelocityHorizontal(walkSpeed);

            // Slow down the horizontal ground speed:
            ApplyGroundFriction(false);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if(CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (UpdateForwardRay()) { // (is there a wall in front of us?)
                if (_pushableObject != null) {
                    ChangeState("PushStand");
                } else {
                    ChangeState("WallBump"); 
                }
            } else if (CheckForRunInput()) {
                ChangeState("Run");
            } else if (_isOnGround && IsStopped()) {
                ChangeState("Stand");
             } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnWalkStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void OnRunStateEnter() {
            LogState("Run");
            ChangeAnimation("Run");

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();
        }

        public void OnRunStateUpdate(float deltaTime) {
            // apply gravity
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationOnGround;

            // cap Horizontal movement velocity at running speed
            ClampVelocityHorizontal(runSpeed);

            // Slow down the horizontal ground speed:
            ApplyGroundFriction(false);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (UpdateForwardRay()) {
                ChangeState("WallBumpFast");
            } else if (IsHoldingBackward()) {
                ChangeState("Skid");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (!CheckForRunInput()) {
                ChangeState("Walk");
            } else if (_isOnGround && IsStopped()) {
                ChangeState("Stand");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnRunStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = runSpeed;
        }

        public void OnSkidStateEnter() {
            LogState("Skid");
            ChangeAnimation("Skid"); // animation does not contain the turn around in it
        }

        public void OnSkidStateUpdate(float deltaTime) {
            // apply gravity
            UpdateGravity(deltaTime);

            // We cannot apply acceleration in the forward movement direction, skid needs to slow us down..
            // cap horizontal movement velocity at running speed
            ClampVelocityHorizontal(runSpeed);

            // Slow down the horizontal ground speed passed normal friction:
            ApplyGroundFriction(true);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (UpdateForwardRay()) {
                ChangeState("WallBumpFast");
            } else if (_isOnGround && IsStopped()) {
                ChangeState("Stand");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnSkidStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void OnSlideStateEnter() {
            LogState("Slide");
            ChangeAnimation("Slide"); // animation does not contain the turn around in it

            // face the slide direction:
            UpdateFacingDirectionToSlopeDirection();

            // we lose all control once sliding:
            _movementDirection = _facingDirection;
        }

        public void OnSlideStateUpdate(float deltaTime) {
            // Apply acceleration towards the direction we want to move in
            _velocity += _slopeDirection * accelerationOnGround;

            // cap movement velocity at sliding speed (keeps the acceleration under control)
            ClampVelocity(slideSpeed);

            // calculate movement:
            Vector3 normalVelocity = _velocity;
            UpdateMovement(deltaTime, true);
            // Restores the pre-move velocity so nothing inside UpdateMovement, such as the
            // terminal velocity clamp, can alter the slide speed.
            _velocity = normalVelocity; // player has control while sliding, but they can't affect their velocity

            if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if(!CheckForSlide()) {
                ChangeState("Fall");
            }
        }

        public void OnSlideStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = slideSpeed;
        }

        public void OnBeginJumpStateEnter() {
            LogState("BeginJump");
            ChangeAnimation("BeginJump");

            // Apply Jump Velocity, use += in case we are already moving upwards
            _velocity.y += jumpStrength;

            // Fake ground removal, so we don't ground collide and lose our jump
            _groundHeight = 0.0f;
        }

        public void OnBeginJumpStateUpdate(float deltaTime) {
            // Update movement, don't ground collide (Or we'll lose the jump straight away):
            UpdateMovement(deltaTime, false);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            // Transition into the main jump state once we're fully in the air
            if (!_isOnGround) {
                ChangeState("Jump");
            }
        }

        public void OnBeginJumpStateExit() {
            // We can perform abilities that are available to us while we're in the air, since we're fully in the air now
            // (We can't do these while doing begin-jump phase due to the early update not checking other states, to enforce transition)
            _wallBraceAvailable = true;
            _doubleJumpAvailable = true;
        }

        public void OnJumpStateEnter() {
            LogState("Jump");
            ChangeAnimation("Jump"); 
        }

        public void OnJumpStateUpdate(float deltaTime) {
            // Apply gravity:
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationInAir;

            // Update what we consider to be our maximum speed while in the air to prevent it increasing greatly
            UpdateMaxInAirSpeed();

            // cap Horizontal movement velocity at the maximum in-air speed
            ClampVelocityHorizontal(_maxInAirSpeed);

            // Slow down the horizontal ground speed:
            ApplyAirFriction();

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            if (_isOnGround) {
                // Landing should take priority so we don't land in the air (double-jump above an obstacle?)
                ChangeState("Stand");
            } else if (CheckForDoubleJump()) {
                ChangeState("DoubleJump");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if(_velocity.y < 0 || UpdateHeadHitRay()) { // is the start of our jump over yet?
                ChangeState("Fall");
            } else if(UpdateForwardRay()) {
                if (CheckForGrab()) {
                    ChangeState("WallHang");
                } else if(CheckForWallBrace()) {
                    ChangeState("WallBrace");
                }
            }
        }

        public void OnJumpStateExit() {
            // no more actions allowed while in the air
        }

        public void OnDoubleJumpStateEnter() {
            // Apply Second Jump Velocity
            _velocity.y += doubleJumpStrength;

            // We only have 1 chance at a double jump (until we are grounded again):
            _doubleJumpAvailable = false;

            LogState("DoubleJump");
            ChangeAnimation("DoubleJump");
        }

        public void OnDoubleJumpStateUpdate(float deltaTime) {
            // Apply gravity:
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationInAir;

            // Update what we consider to be our maximum speed while in the air to prevent it increasing greatly
            UpdateMaxInAirSpeed();

            // cap Horizontal movement velocity at the maximum in-air speed
            ClampVelocityHorizontal(_maxInAirSpeed);

            // Slow down the horizontal ground speed:
            ApplyAirFriction();

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            if (_isOnGround) {
                // Landing should take priority so we don't land in the air (double-jump above an obstacle?)
                ChangeState("Stand");
            } else if (_velocity.y < 0 || UpdateHeadHitRay()) { // is the start of our jump over yet?
                ChangeState("Fall");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (UpdateForwardRay()) {
                if (CheckForGrab()) {
                    ChangeState("WallHang");
                } else if (CheckForWallBrace()) {
                    ChangeState("WallBrace");
                }
            }
        }

        public void OnDoubleJumpStateExit() {
            // no more actions allowed while in the air
        }

        public void OnFallStateEnter() {
            LogState("Fall");
            ChangeAnimation("Fall");
        }

        public void OnFallStateUpdate(float deltaTime) {
            // Apply gravity:
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationInAir;

            // Update what we consider to be our maximum speed while in the air to prevent it increasing greatly
            UpdateMaxInAirSpeed();

            // cap Horizontal movement velocity at the maximum in-air speed
            ClampVelocityHorizontal(_maxInAirSpeed);

            // Slow down the horizontal ground speed:
            ApplyAirFriction();

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            if (_isOnGround) {  // if we touched the ground we will land
                // Horizontal speed at touchdown picks the landing: above walkSpeed + 0.1 lands
                // running, above stopSpeed + 0.1 (0.15 by default) lands walking, otherwise a full
                // stop.
                float currentVelocity = GetCurrentMoveSpeed();
                if (CheckForSlide()) {
                    ChangeState("Slide");
				} else if (currentVelocity > walkSpeed + 0.1f) {
                    ChangeState("LandRun");
                } else if (currentVelocity > stopSpeed + 0.1f) {
                    ChangeState("LandWalk");
                } else {
                    ChangeState("Land");
                }
            } else if (CheckForDoubleJump()) {
                ChangeState("DoubleJump");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if(UpdateForwardRay()) {
                if (CheckForGrab()) {
                    ChangeState("WallHang");
                } else if (CheckForWallBrace()) {
                    ChangeState("WallBrace");
                }
            }
        }

        public void OnFallStateExit() {
            // can still move while in the air
        }

        public void OnLandStateEnter() {
            LogState("Land");
            ChangeAnimation("Land");

            // set velocity to zero
            _velocity = Vector3.zero;

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();
        }

        public void OnLandStateUpdate(float deltaTime) {
            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if (IsCurrentAnimationFinished()) {
                ChangeState("Stand");
            }
        }

        public void OnLandStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = runSpeed;
        }

        public void OnLandWalkStateEnter() {
            LogState("LandWalk");
            ChangeAnimation("LandWalk");

            // stop vertical movement so we don't bump down on landing
            _velocity.y = 0;

            UpdateFacingDirectionToMovement();
        }

        public void OnLandWalkStateUpdate(float deltaTime) {
            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if (IsCurrentAnimationFinished()) {
                ChangeState("Walk");
             } else if (UpdateForwardRay()) {
            }
        }

        public void OnLandWalkStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = runSpeed;
        }

        public void OnLandRunStateEnter() {
            LogState("LandRun");
            ChangeAnimation("LandRun");

            // stop vertical movement so we don't bump down on landing
            _velocity.y = 0;

            UpdateFacingDirectionToMovement();
        }

        public void OnLandRunStateUpdate(float deltaTime) {
            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if (IsCurrentAnimationFinished()) {
                ChangeState("Run");
            } else if (UpdateForwardRay()) {
                ChangeState("WallBumpFast");
            }
        }

        public void OnLandRunStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = runSpeed;
        }

        public void OnWallBraceStateEnter() {
            LogState("WallBrace");
            ChangeAnimation("WallBrace");

            // cannot move/jump while in wallbrace state
            _velocity = Vector3.zero;

            // face towards the wall (fixes bug where we bumped into the wall)
            UpdateFacingDirectionToMovement();

            // no more brace jumps:
            _wallBraceAvailable = false;
            _doubleJumpAvailable = false;
        }

        public void OnWallBraceStateUpdate(float deltaTime) {
            // Jumping off the brace requires holding away from the wall; BeginJump adds only
            // vertical speed and no push away from the wall.
            if (CheckForJumpInput() && IsHoldingBackward()) {
                ChangeState("BeginJump");
            } else if (IsCurrentAnimationFinished()) {
                if (IsHoldingForward()) {
                    ChangeState("WallSlideDown");
                } else {
                    ChangeState("Fall");
                }
            }
        }

        public void OnWallBraceStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void OnWallSlideDownStateEnter() {
            LogState("WallSlideDown");
            ChangeAnimation("WallSlideDown");
        }

        public void OnWallSlideDownStateUpdate(float deltaTime) {
            // Apply gravity:
            UpdateGravity(deltaTime);

            // no forward/back acceleration while wall sliding
            // -> remove all horizontal movement velocity
            ClampVelocityHorizontal(0.0f);

            // Slow down the horizontal ground speed:
            ApplyAirFriction();

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (_isOnGround) {
                ChangeState("Land");
            } else if (!IsHoldingForward()) {
                ChangeState("Fall");
            } else if (UpdateForwardRay()) {
                if (CheckForGrab()) {
                    ChangeState("WallHang");
                }
            }
        }

        public void OnWallSlideDownStateExit() {
            // no more actions allowed while sliding down
        }

        public void OnWallHangStateEnter() {
            LogState("WallHang");
            ChangeAnimation("WallHang");

            _velocity = Vector3.zero;

            // turn off abilities while on the wall
            _doubleJumpAvailable = false;
            _wallBraceAvailable = false;
        }

        public void OnWallHangStateUpdate(float deltaTime) {
            if (CheckForClimbUp()) {
                ChangeState("WallHangClimbUp");
            } else if (IsHoldingCrouch()) {
                ChangeState("Fall");
            }
        }

        public void OnWallHangStateExit() {
            // set max speed again to walking speed:
            _maxInAirSpeed = walkSpeed;
        }

        public void OnWallHangClimbUpStateEnter() {
            LogState("WallHangClimbUp");
            ChangeAnimation("WallHangClimbUp");
            _velocity = Vector3.zero;

            // no double jump while climbing up
            _doubleJumpAvailable = false;
        }

        public void OnWallHangClimbUpStateUpdate(float deltaTime) {
            // cannot move, wait for animation completion then jump up
            if (IsCurrentAnimationFinished()) {
                // Moves one unit along the facing direction and 0.5 up in one step, placing the
                // character on top of the ledge regardless of its actual height.
                transform.position += new Vector3(_facingDirection.x, 0.5f, _facingDirection.z);
                ChangeState("Stand");
            }
        }

        public void OnWallHangClimbUpStateExit() {

            // set max speed again to walking speed:
            _maxInAirSpeed = walkSpeed;
        }

        public void OnWallBumpStateEnter() {
            LogState("WallBump");
            ChangeAnimation("WallBump");

            _velocity = Vector3.zero;

            UpdateFacingDirectionToMovement();
        }

        public void OnWallBumpStateUpdate(float deltaTime) {
            if (IsCurrentAnimationFinished()) {
                ChangeState("Stand");
            }
        }

        public void OnWallBumpStateExit() {
        }

        public void OnWallBumpFastStateEnter() {
            LogState("WallBumpFast");
            ChangeAnimation("WallBumpFast");

            _velocity = Vector3.zero;

            UpdateFacingDirectionToMovement();
        }

        public void OnWallBumpFastStateUpdate(float deltaTime) {
            if (IsCurrentAnimationFinished()) {
                ChangeState("Stand");
            }
        }

        public void OnWallBumpFastStateExit() {
        }

        public void OnStandToCrouchStateEnter() {
            LogState("StandToCrouch");
            ChangeAnimation("StandToCrouch");
            _velocity = Vector3.zero;
        }

        public void OnStandToCrouchStateUpdate(float deltaTime) {
            // apply gravity:
            UpdateGravity(deltaTime);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if(IsCurrentAnimationFinished()) {
                ChangeState("Crouch");
            } else if(!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnStandToCrouchStateExit() {
        }

        public void OnCrouchToStandStateEnter() {
            LogState("CrouchToStand");
            ChangeAnimation("CrouchToStand");
            _velocity = Vector3.zero;
        }

        public void OnCrouchToStandStateUpdate(float deltaTime) {
            // apply gravity:
            UpdateGravity(deltaTime);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (IsCurrentAnimationFinished()) {
                ChangeState("Stand");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnCrouchToStandStateExit() {
        }

        public void OnCrouchStateEnter() {
            LogState("Crouch");
            ChangeAnimation("Crouch");
            _velocity = Vector3.zero;
        }

        public void OnCrouchStateUpdate(float deltaTime) {
            // apply gravity:
            UpdateGravity(deltaTime);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // A ceiling overhead keeps the character crouched even after crouch is released.
            if (!IsHoldingCrouch() && !UpdateHeadHitRay()) { // if not holding crouch and no indication of a ceiling above our head
                ChangeState("CrouchToStand");
            } else if (Mathf.Abs(GetForwardInput()) > 0.01f) {
                ChangeState("Crawl");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnCrouchStateExit() {
        }

        public void OnCrawlStateEnter() {
            LogState("Crawl");
            ChangeAnimation("Crawl");
        }

        public void OnCrawlStateUpdate(float deltaTime) {
            // apply gravity
            UpdateGravity(deltaTime);

            // Apply acceleration towards the direction we want to move in
            _velocity += _movementDirection * GetForwardInput() * accelerationOnGround;

            // cap Horizontal movement velocity at crawling speed
            ClampVelocityHorizontal(crawlSpeed);

            // Slow down the horizontal ground speed:
            ApplyGroundFriction(false);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            // Face the direction of movement:
            UpdateFacingDirectionToMovement();

            if (UpdateForwardRay()) {
                ChangeState("Crouch");
            } else if (_isOnGround && IsStopped()) {
                ChangeState("Crouch");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            } else if(!IsHoldingCrouch()) {
                ChangeState("Crouch");
            }
        }

        public void OnCrawlStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = crawlSpeed;
        }

        public void OnPushStandStateEnter() {
            LogState("PushStand");
            ChangeAnimation("PushStand");
            _velocity = Vector3.zero;
        }

        public void OnPushStandStateUpdate(float deltaTime) {
            // apply gravity
            UpdateGravity(deltaTime);

            // We need ground contact while on the ground to prevent bumps:
            UpdateMovement(deltaTime, true);

            if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else if (CheckForSlide()) {
                ChangeState("Slide");
            } else if (IsHoldingForward() && _pushableObject.CanBePushed(_facingDirection, 1.0f)) {
                // tests if the pushable object can be pushed in the given direction
                // by y by unit amount (of grid)
                ChangeState("PushUnitMove");
            } else if (IsHoldingBackward()) {
                ChangeState("Walk");
            } else if (CheckForClimbBegin()) {
                ChangeState("ClimbIdle");
            } else if (!_isOnGround) {
                ChangeState("Fall");
            }
        }

        public void OnPushStandStateExit() {
        }

        public void OnPushUnitMoveStateEnter() {
            Vector3 startPosition = _pushableObject.transform.position;
            LogState("PushUnitMove");
            _velocity = Vector3.zero;

            // The offset is fixed at push start so the character follows the block at the same
            // distance while it moves one grid unit.
            _pushPullOffset = transform.position - startPosition;

            _pushableObject.BeginPush(_facingDirection, 1.0f, pushSpeed);
        }

        public void OnPushUnitMoveStateUpdate(float deltaTime) {
            // Position is driven by the block, not by velocity, so no gravity or ground checks run
            // while pushing.
            transform.position = _pushableObject.transform.position + _pushPullOffset;
            // When we finished moving into a new grid position, check if we can push the object again
            if (!_pushableObject.IsMoving()) {
                if (_pushableObject.CanBePushed(_facingDirection, 1.0f)) {
                    ChangeState("PushStand");
                } else {
                    ChangeState("Stand");
                }
            }
        }

        public void OnPushUnitMoveStateExit() {
        }

        public void OnClimbIdleStateEnter() {
            LogState("ClimbIdle");
            ChangeAnimation("ClimbIdle");
            _velocity = Vector3.zero;

            // cancel abilities while on the climbable
            _doubleJumpAvailable = false;
            _wallBraceAvailable = false;
        }

        public void OnClimbIdleStateUpdate(float deltaTime) {
            // Face towards facing direction:
            _facingDirection = _climbableObject.climbingOrientation.forward;

            if (IsHoldingUp() && !CheckOutTopOfClimbingArea()) {
                ChangeState("ClimbingUp");
            } else if (IsHoldingCrouch() && !CheckOutBottomOfClimbingArea()) {
                ChangeState("ClimbingDown");
            } else if (_isOnGround) {
                ChangeState("Stand");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            }
        }

        public void OnClimbIdleStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void OnClimbingUpStateEnter() {
            LogState("ClimbingUp");
            ChangeAnimation("ClimbingUp");
            _velocity = Vector3.zero;

            // Turn off all other abilities
            _doubleJumpAvailable = false;
            _wallBraceAvailable = false;
        }

        public void OnClimbingUpStateUpdate(float deltaTime) {
            // Ignore all forms of gravity, i can't touch this

            // Face towards facing direction:
            _facingDirection = _climbableObject.climbingOrientation.forward;

            // leave climbing up when the top is reached or up is released
            if (CheckOutTopOfClimbingArea() || !IsHoldingUp()) {
                ChangeState("ClimbIdle");
            } else if (CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else {
                // Velocity is set directly each frame instead of accumulated, and resolveGround is
                // false so ground correction does not fight the climb.
                _velocity.y = climbSpeed;
                UpdateMovement(deltaTime, false);
            }
        }

        public void OnClimbingUpStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void OnClimbingDownStateEnter() {
            LogState("ClimbingDown");
            ChangeAnimation("ClimbingDown");
            _velocity = Vector3.zero;

            // turn off all other abilities
            _doubleJumpAvailable = false;
            _wallBraceAvailable = false;
        }

        public void OnClimbingDownStateUpdate(float deltaTime) {
            // Ignore all forms of gravity, i can't touch this

            // Face towards facing direction:
            _facingDirection = _climbableObject.climbingOrientation.forward;

            // holding down means the exit condition is reached or exit
            if (CheckOutBottomOfClimbingArea() || !IsHoldingCrouch()) {
                ChangeState("ClimbIdle");
            } else if(CheckForJumpInput()) {
                ChangeState("BeginJump");
            } else {
                _velocity.y = -climbSpeed;
                UpdateMovement(deltaTime, false);
            }
        }

        public void OnClimbingDownStateExit() {
            // Set the max speed we can attain while in the air
            _maxInAirSpeed = walkSpeed;
        }

        public void ChangeAnimation(string sequenceName) {
            _characterAnimation.ChangeAnimation(sequenceName);
        }

        // MISC:
        // ----------

        protected void UpdateGroundRay() {
            Vector3 rayOrigin = transform.position;
            rayOrigin.y += height;
            Ray ray = new Ray(rayOrigin, Vector3.down);
            _isOnSlope = false;
            _isOnGround = false;

            RaycastHit hitInfo;
            // On a miss the ground is at least the ray's length below, so _isOnGround below falls
            // to false.
            _groundHeight = 8.0f - height;
            if (UnityEngine.Physics.Raycast(ray, out hitInfo, 8.0f, (int)groundCastLayers)) {
                // The ray starts one height above the feet, so subtracting height gives the
                // feet-to-ground gap: e.g. height 1, hit distance 1.15 gives 0.15 (grounded),
                // distance 0.9 gives -0.1 (feet sunk in, lifted by UpdateMovement).
                _groundHeight = hitInfo.distance - height;
                // Unit normal dotted with up gives cos of the slope angle; cos 45° ≈ 0.7071, so
                // any surface steeper than 45° counts as a slope and ground that is flatter leaves
                // _isOnSlope false.
                _isOnSlope = hitInfo.normal.y < 0.7071f; // if steeper than 45 degrees, the normal's y will be below 0.7071
                // The normal crossed with world forward gives a vector lying along the surface in
                // the X/Y plane; it is turned to point downhill whichever side the normal leans.
                _slopeDirection = Vector3.Cross(hitInfo.normal, Vector3.forward);
                if (_slopeDirection.y > 0.0f) _slopeDirection = -_slopeDirection;
            }

            // test against tollerance and not mathematically perfect 0.0 collision:
            _isOnGround = _groundHeight < 0.2f;
        }

        protected bool UpdateForwardRay() {
            // cast a ray at the top of the character (minus the bump above the feet)
            Vector3 rayOrigin = transform.position;
            Vector3 velocity = GetVelocityHorizontal();
            rayOrigin.y += height * 0.5f;

            // With zero horizontal velocity (standing, or sliding down a wall) the ray is cast along
            // the facing direction instead.
            Ray ray = new Ray(rayOrigin, velocity.sqrMagnitude > 0.0f ? velocity.normalized : _facingDirection);

            // we don't want to be pushing on anything was have to lose focus on that flag as well or we'll be in a different state:
            _pushableObject = null;

            RaycastHit hitInfo;
            if (UnityEngine.Physics.Raycast(ray, out hitInfo, 2.0f, (int)forwardCastLayers)) {
                // Subtracts a fixed 0.5 as if the character were half a unit thick, independent of
                // the width field; with the default width of 1 this matches the half-width.
                float distance = hitInfo.distance - 0.5f; // 0.5f is the Ray's radius
                // Only a surface whose normal points almost straight back at the facing direction
                // (dot below -0.9, roughly within 25°) counts as a wall, so ceilings and slopes do
                // not trigger wall states.
                if (distance < 0.01f && Vector3.Dot(_facingDirection, hitInfo.normal) < -0.9f) {
                    // detect if the normal is close to pointing in the direction of forward - if so we are facing a wall (otherwise we'll create for example a false positive when we are colliding with a ceiling)
                    transform.position -= velocity.normalized * -distance;

                    // Removes only the horizontal part of velocity, keeping vertical speed so
                    // falling or jumping continues against the wall.
                    _velocity -= velocity;

                    // remember which object we hit on this ray in case we want to push it for example
                    int layer = hitInfo.collider.gameObject.layer;
                    // GetComponent returns null if the object on the pushable layer has no
                    // Pushable, which sends Walk to WallBump instead of PushStand.
                    if (layer == pushableLayer) _pushableObject = hitInfo.collider.gameObject.GetComponent<Pushable>();

                    // Returns true after correcting position; callers use this as the wall check,
                    // so calling it also has side effects on position and velocity.
                    return true;
                }
            }

            return false;
        }

        protected bool CheckForDoubleJump() {
            return _doubleJumpAvailable && _velocity.y < doubleJumpApexThreshold && CheckForJumpInput();
        }

        protected bool CheckForGrab() {
            if (_velocity.y > wallGrabApexThreshold) return false; // vertical velocity of +'ve can't grab
            else if(!IsHoldingForward()) return false; // must be holding forward to grab

            // check if we are at an angle that would be the edge of a ledge (a traditional "wall grab"), Raycast at head/height thing
            Vector3 rayOrigin = transform.position;
            // Casts 30% above the top of the character: with height 1 the origin sits 1.3 above
            // the feet.
            rayOrigin.y += height * 1.3f;
            Ray ray = new Ray(rayOrigin, _facingDirection);
            RaycastHit hitInfo;
            // No layer mask, so any collider in front of the head blocks the grab, including the
            // pushables and climbables the forward ray also sees.
            if (UnityEngine.Physics.Raycast(ray, out hitInfo, 1.3f)) {
                float distance = hitInfo.distance - 0.5f; // 0.5f is the Ray's radius
                if (distance < 0.01f) {
                    // something is right in front of the head, so this is not the edge of a ledge
                    return false;
                }
            }

            // Reached when the head ray hits nothing close, meaning the wall below stops before
            // head height and there is a ledge to hang from.
            return true; // no collision hits with the head ray, we are probably on a "wall hang" level
        }

        protected bool CheckForWallBrace() {
            return _wallBraceAvailable && IsHoldingForward() && _velocity.y < wallBraceApexThreshold;
        }

        protected bool CheckForClimbUp() {
            return CheckForJumpInput() || IsHoldingUp();
        }

        protected bool CheckForClimbBegin() {
            // Detect the current overlaps with climbables
            if (IsHoldingUp()) {
                // Uses the raw layer index; if no "Climbable" layer exists NameToLayer gives -1
                // and the shift produces a mask that does not match any real layer as intended.
                Collider[] hits = UnityEngine.Physics.OverlapSphere(transform.position, 0.1f, 1 << climbableLayer);
                if (hits != null && hits.Length > 0) {
                    // Takes the first overlap only; the object must carry a Climbable, and the
                    // ClimbIdle/Up/Down updates dereference _climbableObject without a null check.
                    _climbableObject = hits[0].gameObject.GetComponent<Climbable>();
                    // The feet must be inside the climbable's bounds, not merely within 0.1 of its
                    // collider.
                    if (_climbableObject.bounds.Contains(transform.position)) {
                        return true;
                    }
                }
            }
            return false;
        }

        protected bool CheckForSlide() {
            return _isOnGround && _isOnSlope;
        }

        protected bool UpdateHeadHitRay() {
            Vector3 rayOrigin = transform.position;
            Ray ray = new Ray(rayOrigin, Vector3.up);

            RaycastHit hitInfo;
            // No layer mask, so any collider overhead counts as a ceiling, and the ray starts at
            // the feet so a hit within the body also registers.
            if (UnityEngine.Physics.Raycast(ray, out hitInfo, height + 2.0f)) {
                float distance = hitInfo.distance - height;
                if (distance < 0.01f) {
                    // distance is negative when the head overlaps the ceiling, so this moves the
                    // character down by the overlap; the vertical speed is zeroed so the jump
                    // ends.
                    transform.position += (Vector3.up * distance);

                    _velocity.y = 0.0f;

                    return true;
                }
            }

            return false;
        }

        protected void UpdateGravity(float deltaTime) {
            // While grounded vertical speed is forced to zero each frame, so gravity never
            // accumulates on the floor.
            if (_isOnGround) {
                _velocity.y = 0.0f;
            } else {
                _velocity.y += gravity * deltaTime;
            }
        }

        protected void UpdateMovement(float deltaTime, bool resolveGround) {
            Vector3 position = transform.position;

            if (resolveGround) {
                // A negative gap means the feet are below the surface; subtracting it pushes the
                // character back up by that amount before velocity is applied.
                if (_groundHeight < 0.0f) {
                    position.y -= _groundHeight;
                }
            }

            // Terminal velocity caps the whole vector, not just the fall, so this also limits
            // horizontal speed and climbing speed every time movement is applied.
            ClampVelocity(terminalVelocity);
            position += _velocity * deltaTime;
            transform.position = position;
        }

        protected void UpdateFacingDirectionToMovement() {
            _facingDirection = _movementDirection;
            _facingDirection.y = 0.0f;
            _facingDirection.Normalize();
        }

        protected void UpdateFacingDirectionToSlopeDirection() {
            _facingDirection = _slopeDirection;
            _facingDirection.y = 0.0f;
            _facingDirection.Normalize();
        }

        protected void ApplyGroundFriction(bool skidding) {
            if (_isOnGround) {
                float friction = groundFriction;
                if (skidding) friction = skidFriction;
                // Scales the full vector including y; y is already zero on the ground because
                // gravity runs first in every state that calls this.
                _velocity *= friction;
            }
        }

        protected void ApplyAirFriction() {
            if (!_isOnGround) {
                Vector3 horizontalVelocity = GetVelocityHorizontal();
                horizontalVelocity *= airFriction;
                // Keeps vertical speed untouched so air friction slows drifting only, never the
                // fall.
                horizontalVelocity.y = _velocity.y;
                _velocity = horizontalVelocity;
            }
        }

        protected void UpdateMaxInAirSpeed() {
            // Only ever lowers the cap back to walkSpeed once horizontal speed drops below it; it
            // never raises the cap, so speed carried from a run or slide is kept only until the
            // character slows.
            if (GetVelocityHorizontal().magnitude < walkSpeed) _maxInAirSpeed = walkSpeed;
        }

        protected void ClampVelocity(float maxVelocity) {
            // Zero vector never exceeds a non-negative max, so Normalize is never called on zero
            // here.
            if (_velocity.magnitude > maxVelocity) {
                _velocity.Normalize();
                _velocity *= maxVelocity;
            }
        }

        protected void ClampVelocityHorizontal(float maxVelocity) {
            Vector3 horizontalVelocity = GetVelocityHorizontal();
            if (horizontalVelocity.magnitude > maxVelocity) {
                horizontalVelocity.Normalize();
                horizontalVelocity *= maxVelocity;
            }
            horizontalVelocity.y = _velocity.y;
            _velocity = horizontalVelocity;
        }

        protected Vector3 GetVelocityHorizontal() {
            Vector3 horizontalVelocity = _velocity;
            horizontalVelocity.y = 0.0f;
            return horizontalVelocity;
        }

        protected float GetCurrentMoveSpeed() {
            return GetVelocityHorizontal().magnitude;
        }

        protected bool IsStopped() {
            // Uses 0.01 rather than the stopSpeed field, which is only used in the Fall landing
            // choice.
            return GetCurrentMoveSpeed() < 0.01f;
        }

        protected bool IsCurrentAnimationFinished() {
            // Every "animation finished" check is a fixed 0.25 s after entering the state,
            // independent of the animation's real length.
            return _stateMachine.CurrentStateTime > 0.25f;
        }

        protected bool CheckOutTopOfClimbingArea() {
            // Tests a point 0.1 above head height, so climbing up stops once the head would leave
            // the climbable bounds.
            return !_climbableObject.bounds.Contains(transform.position + (Vector3.up * (height + 0.1f)));
        }

        protected bool CheckOutBottomOfClimbingArea() {
            // Tests a point 0.1 below the feet, so climbing down stops before the feet leave the
            // bounds.
            return !_climbableObject.bounds.Contains(transform.position + (Vector3.down * 0.1f));
        }
    }
}
