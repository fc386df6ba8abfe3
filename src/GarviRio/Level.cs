/*
 * Base scene controller that runs a level through named states: Initialise, PreGame, Playing,
 * Paused, Crashed, Finished, PostLevel and Disabled, plus Editing and CreateLevelState. A
 * StateMachine built in Start with this object drives them, and public virtual
 * On<State>StateEnter, Update and Exit handlers for each name hold the per-state work that
 * subclasses override. Public methods request transitions, and UI elements are shown or hidden by
 * name through UISystem. TimeScale scales the time fed to the machine, so paused states receive
 * zero elapsed time.
 */
using UnityEngine;
using GarviRio.UI;
using GarviRio.Sprite;

namespace GarviRio
{
	public class Level : MonoBehaviour 
	{
		#region Static properties

		protected static Level _instance;
		/// <summary>
		/// Set in Awake, so the most recently awakened Level is the one returned; it is null before
		/// any Awake.
		/// </summary>
		public static Level Instance { get { return _instance; } }

		#endregion

		#region Public Members
		
		public bool levelCompleted = false;
		public int currentScore = 0;
		public float crashedWaitTimer = 2.0f;
		public float finishedWaitTimer = 2.0f;
		public float preGameTime = 0.5f;

		#endregion

		#region Protected Members

		protected void ChangeState(string newState)
		{
			_stateMachine.ChangeState(newState);
		}

		protected int _completionBonus = 0;
		public int CompletionBonus { get { return _completionBonus; } protected set { _completionBonus = value; } }

		protected Transform _target;
		public Transform Target { get { return _target; } }

		private StateMachine _stateMachine;

		private float _timeScale;
		public float TimeScale { get { return _timeScale; } private set { _timeScale = value; } }
		/// <summary>
		/// Game-time deltas for other code; both are 0 while paused because TimeScale drops to 0.
		/// </summary>
		public float DeltaTime { get { return Time.deltaTime * TimeScale; } }
		public float FixedDeltaTime { get { return Time.fixedDeltaTime * TimeScale; } }

		#endregion

		#region MonoBehaviour and StateMachine methods

		protected virtual void Awake()
		{
			_instance = this;
			TimeScale = 1.0f;
		}
		
		// Use this for initialization
		protected virtual void Start () 
		{
			// Created in Start rather than Awake, so the public transition methods need Start to
			// have run first.
			_stateMachine = new StateMachine(this, "Initialise");	
			_stateMachine.EnableStateLogging = true;
		}
		
		protected bool Initialise()
		{
			return true;
		}
		
		// Update is called once per frame
		protected virtual void Update () 
		{
			_stateMachine.Update(Time.deltaTime * TimeScale);
		}

		protected virtual void FixedUpdate()
		{
		}

		protected float CurrentStateTime()
		{
			return _stateMachine.CurrentStateTime;
		}
		
		#endregion

		#region Methods

		/// <summary>
		/// Unlike the pause, resume and edit calls, this enters PreGame from any current state
		/// without a check.
		/// </summary>
		public void StartPlaying()
		{
			_stateMachine.ChangeState("PreGame");
		}

		public void StartEditing()
		{
			if(_stateMachine.CurrentState != "Editing")
				_stateMachine.ChangeState("Editing");
		}
		
		public void PauseGame()
		{
			if(_stateMachine.CurrentState == "Playing")
				_stateMachine.ChangeState("Paused");
		}
		
		/// <summary>
		/// Resuming re-enters Playing, so OnPlayingStateEnter shows the HUD that OnPlayingStateExit
		/// hid when pausing.
		/// </summary>
		public void ResumeGame()
		{
			if(_stateMachine.CurrentState == "Paused")
				_stateMachine.ChangeState("Playing");
		}
		
		public void ShowHud()
		{
			UISystem.Instance.GetElement("InGameHUD").Show();
		}
		
		public void HideHud()
		{
			UISystem.Instance.GetElement("InGameHUD").RequestHide();
		}
		
		protected void ShowPauseMenu()
		{
			UISystem.Instance.GetElement("PauseMenu").Show();
		}
		
		protected void HidePauseMenu()
		{
			UISystem.Instance.GetElement("PauseMenu").RequestHide();
		}

		protected void ShowGameOver()
		{
			UISystem.Instance.GetElement("GameOver").Show();
		}
		
		protected void HideGameOver()
		{
			UISystem.Instance.GetElement("GameOver").RequestHide();
		}
		
		public virtual void RestartGame()
		{
			// Goes to Disabled, whose handlers are empty here, before reloading the current scene
			// by name.
			_stateMachine.ChangeState("Disabled");
			UISystem.Instance.GetElement("InGameHUD").Show();
			Application.LoadLevel(Application.loadedLevelName);
		}
		
		public void QuitToMenu()
		{
			_stateMachine.ChangeState("Disabled");
			Application.LoadLevel("Menu");
		}
		
		protected virtual void SetupObjectReferences()
		{
			
		}
		
		#endregion
		
		#region State Methods

		// Initialise State

		public virtual void OnInitialiseStateEnter()
		{
			// Object references are set up on both entry to and exit from Initialise.
			SetupObjectReferences();
			
			SoundManager.Instance.MusicEnabled = GameDatabase.Instance.GetValue<bool>("MusicEnabled");
			SoundManager.Instance.SoundEnabled = GameDatabase.Instance.GetValue<bool>("SoundEnabled");
			
			HideGameOver();
		}

		public virtual void OnInitialiseStateUpdate(float deltaTime)
		{
			// Initialise always returns true here, so the first update moves straight to PreGame.
			if(Initialise())
			    ChangeState("PreGame");
		}

		public virtual void OnInitialiseStateExit()
		{
			SetupObjectReferences();
		}

		// PreGame State

		public virtual void OnPreGameStateEnter()
		{
			ShowHud();
			
			HideGameOver();
		}
		
		public virtual void OnPreGameStateUpdate(float deltaTime)
		{
			// Waits preGameTime seconds of scaled state time, 0.5 by default, before play starts.
			if(_stateMachine.CurrentStateTime > preGameTime)
			{
				ChangeState("Playing");
			}
		}
		
		public virtual void OnPreGameStateExit()
		{
		
		}

		// Playing State
		
		public virtual void OnPlayingStateEnter()
		{
			ShowHud();
			HideGameOver();
		}

		public virtual void OnPlayingStateUpdate(float deltaTime)
		{
			
		}

		public virtual void OnPlayingStateExit()
		{
			HideHud();
		}
		
		// Editing State
		
		public virtual void OnEditingStateEnter()
		{
			
		}
		
		public virtual void OnEditingStateUpdate(float deltaTime)
		{

		}
		
		public virtual void OnEditingStateExit()
		{
			
		}

		
		// CreateLevelState State
		
		public virtual void OnCreateLevelStateEnter()
		{
			
		}
		
		public virtual void OnCreateLevelStateUpdate(float deltaTime)
		{

		}
		
		public virtual void OnCreateLevelStateExit()
		{
			
		}
		
		// Paused State

		public virtual void OnPausedStateEnter()
		{
			SoundManager.Instance.PauseMusic();
			
			ShowPauseMenu();
			// Stops both the physics component and the physics world; the exit handler re-enables
			// them in reverse order and restores TimeScale to 1.
			FSWorldComponent.instance.enabled = false;
			FSWorldComponent.PhysicsWorld.Enabled = false;
			
			TimeScale = 0.0f;
		}

		public virtual void OnPausedStateUpdate(float deltaTime)
		{
		}

		public virtual void OnPausedStateExit()
		{
			FSWorldComponent.PhysicsWorld.Enabled = true;
			FSWorldComponent.instance.enabled = true;	
			
			TimeScale = 1.0f;

			HidePauseMenu();
			SoundManager.Instance.ResumeMusic();
		}

		// Crashed State
		
		public virtual void OnCrashedStateEnter()
		{
			
		}
		
		public virtual void OnCrashedStateUpdate(float deltaTime)
		{
			// After crashedWaitTimer of state time (2 seconds by default), goes to PostLevel, as
			// Finished does with finishedWaitTimer.
			if(_stateMachine.CurrentStateTime > crashedWaitTimer)
			{
				ChangeState("PostLevel");
			}
		}
		
		public virtual void OnCrashedStateExit()
		{
			
		}
		
		// Finished State
		
		public virtual void OnFinishedStateEnter()
		{
			
		}
		
		public virtual void OnFinishedStateUpdate(float deltaTime)
		{
			if(_stateMachine.CurrentStateTime > finishedWaitTimer)
			{
				ChangeState("PostLevel");
			}
		}
		
		public virtual void OnFinishedStateExit()
		{
			
		}
		
		// PostLevel State
		
		public virtual void OnPostLevelStateEnter()
		{
			
		}
		
		public virtual void OnPostLevelStateUpdate(float deltaTime)
		{

		}
		
		public virtual void OnPostLevelStateExit()
		{
			
		}

		// Disabled State
		
		public virtual void OnDisabledStateEnter()
		{
			
		}
		
		public virtual void OnDisabledStateUpdate(float deltaTime)
		{
			
		}
		
		public virtual void OnDisabledStateExit()
		{
			
		}

		#endregion
			
	}
}
