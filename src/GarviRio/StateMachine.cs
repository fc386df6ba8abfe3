using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GarviRio
{
	/// <summary>
	/// Drives states by name on a FastStateMachine. The owner's public On<State>StateEnter(),
	/// On<State>StateUpdate(float) and On<State>StateExit() are the handlers of each state; a
	/// handler the owner lacks is skipped. The initial state is entered at construction.
	/// </summary>
	public class StateMachine
	{
		private MonoBehaviour owner;
		private FastStateMachine machine;
		private Dictionary<string, FastStateMachine.State> states = new Dictionary<string, FastStateMachine.State>();
		private string currentState;

		public bool EnableStateLogging { get; set; }

		public string CurrentState
		{
			get { return currentState; }
		}

		public float CurrentStateTime
		{
			get { return machine.CurrentStateTime; }
		}

		public StateMachine(MonoBehaviour owner, string initialState)
		{
			this.owner = owner;
			currentState = initialState;
			machine = new FastStateMachine(GetState(initialState));
		}

		public void Update(float deltaTime)
		{
			machine.Update(deltaTime);
		}

		public void ChangeState(string newState)
		{
			if (EnableStateLogging)
			{
				Debug.Log("[StateMachine] " + owner.name + ": " + currentState + " -> " + newState);
			}
			currentState = newState;
			machine.ChangeState(GetState(newState));
		}

		public void Finalise()
		{
			machine.Finalise();
		}

		/// <summary>
		/// Calls the current state's On<State>State<functionName>(args), if the owner has one.
		/// </summary>
		public void CallCustomFunction(string functionName, object[] args)
		{
			MethodInfo method = owner.GetType().GetMethod("On" + currentState + "State" + functionName);
			if (method != null)
			{
				method.Invoke(owner, args);
			}
		}

		private FastStateMachine.State GetState(string name)
		{
			FastStateMachine.State state;
			if (!states.TryGetValue(name, out state))
			{
				state = new FastStateMachine.State(
					Handler<FastStateMachine.State.StateEntryDelegate>(name, "Enter"),
					Handler<FastStateMachine.State.StateUpdateDelegate>(name, "Update"),
					Handler<FastStateMachine.State.StateExitDelegate>(name, "Exit"));
				states.Add(name, state);
			}
			return state;
		}

		private T Handler<T>(string stateName, string functionName) where T : class
		{
			MethodInfo method = owner.GetType().GetMethod("On" + stateName + "State" + functionName);
			if (method == null)
			{
				return null;
			}
			return Delegate.CreateDelegate(typeof(T), owner, method) as T;
		}
	}
}
