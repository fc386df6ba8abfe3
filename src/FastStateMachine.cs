using UnityEngine;

/// <summary>
/// A state machine built from delegates. Each State measures its own time since it was last
/// entered.
/// </summary>
public class FastStateMachine {
	public class State
	{
		public delegate void StateEntryDelegate();
		public delegate void StateExitDelegate();
		public delegate void StateUpdateDelegate(float deltaTime);
		
		private StateEntryDelegate entryFn;
		private StateUpdateDelegate updateFn;
		private StateExitDelegate exitFn;
		
		private float _elapsedTime;
		public float ElapsedTime { get{return _elapsedTime;} private set{_elapsedTime = value;} }
		
		public State(StateEntryDelegate entryFn, StateUpdateDelegate updateFn, StateExitDelegate exitFn)
		{
			this.entryFn = entryFn;
			this.updateFn = updateFn;
			this.exitFn = exitFn;
		}
		
		public void Enter()
		{
			// The time resets on every entry, so CurrentStateTime only covers the current visit.
			ElapsedTime = 0;
			if(entryFn != null)
				entryFn();
		}
		
		public void Update(float deltaTime)
		{
			ElapsedTime += deltaTime;
			if(updateFn != null)
				updateFn(deltaTime);
		}
		
		public void Exit()
		{
			if(exitFn != null)
				exitFn();
		}
	};

	protected State currentState;

	/// <summary>
	/// The initial state is entered at construction. Passing null starts with no state.
	/// </summary>
	public FastStateMachine(State initialState)
	{
		currentState = initialState;
		if(currentState != null)
		{
			currentState.Enter();
		}
	}
	
	public float CurrentStateTime {
		get {
			if(currentState != null)
			{
				return currentState.ElapsedTime;
			}
			return 0;
		}
	}
	
	public State CurrentState {
		get {
			return currentState;
		}
	}
	
	public void Update(float deltaTime)
	{		
		if(currentState != null)
		{
			currentState.Update(deltaTime);
		}
	}
	
	/// <summary>
	/// Calls Exit on the current state but leaves it as the current state.
	/// </summary>
	public void Finalise()
	{
		if(currentState != null)
		{
			currentState.Exit();
		}
	}
	
	//This function allows you to change the state of the object to any state you wish, whenever you want
	public void ChangeState(State newState)
	{
		//First send the object the exit message of the state that it is CURRENTLY in
		
		if(currentState != null)
		{
			currentState.Exit();
		}
		
		//Then change the state to the new state that you pass to the function
		// currentState is replaced before Enter runs, so an entry callback that changes state
		// again exits this one and its change stands. Changing to the same state runs Exit and
		// then Enter; null leaves no state.
		currentState = newState;
		if(newState != null)
		{
			newState.Enter();
		}
	}
}
