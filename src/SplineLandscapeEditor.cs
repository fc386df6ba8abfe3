/*
 * Runs the landscape editing UI through a state machine with the states Disabled,
 * BeginCreateLevel, CreateLevel and NodeEditing. UI messages and OnGUI calls are forwarded to
 * whichever state is current. Each UpdateUI call first advances the state machine and then, while
 * a node is selected, lets a single touch drag that node vertically or drag its in and out tangent
 * handles. CreateLevel waits until an environment is picked and accepted, then builds the level
 * and hands over to the Level. NodeEditing creates a LevelEditor for the camera on entry and
 * destroys it on exit.
 */
using UnityEngine;
using System.Collections.Generic;

using GarviRio;
using GarviRio.Sprite;
using GarviRio.UI;

public class SplineLandscapeEditor : UIController
{
	public LevelGenerator LevelGenerator { get; set; }
	public SplineLandscape targetLandscape = null;
	private LevelEditor levelEditor;

	private StateMachine editingStateMachine;
	
	private Dictionary<SplineLandscape.Node, WorldSprite> nodeMarkers; 
	private WorldSprite currentNodeMarker;
	private GameObject nodeMarkerTemplate;
	
	/// <summary>
	/// Index into targetLandscape.nodes; both SetCurrentNode overloads keep it matching
	/// _currentNode.
	/// </summary>
	public int currentlySelectedNode = 0;
	private SplineLandscape.Node _currentNode = null;
	
	private Camera _gameCamera;
	
	private bool _focussedOnNode = false;
	private bool _showingFileMenu = false;
	
	private bool _draggingSelected = false;
	/// <summary>
	/// Element 0 flags a drag of the in-tangent handle and element 1 the out-tangent handle. OnShow
	/// allocates it, so UpdateUI needs OnShow to have run first.
	/// </summary>
	private bool[] _draggingTangent;
	
	private float _zoomSliderValue = 11;
	
	/// <summary>
	/// Set by the Accept button while in CreateLevel and read by OnCreateLevelStateUpdate, which
	/// builds the level on the next update.
	/// </summary>
	private bool _levelOptionsChosen = false;
	private string _levelOptionEnvironmentName;
	
	 
	protected void ChangeState(string newState)
	{
		editingStateMachine.ChangeState(newState);
	}

	void Awake()
	{
		editingStateMachine = new StateMachine(this, "Disabled");
	}	

	protected override void OnShow()
	{
		// OnHide clears this again, so the modal registration lasts only while the editor is
		// shown.
		UISystem.Instance.ModalListner = this;
		
		_gameCamera = Camera.main;
		
		// Fresh flags on each show, so no drag carries over from an earlier session.
		_draggingTangent = new bool[]{ false, false };
		
		HideFileMenu();
		
		// Selects the first node only when nothing is selected yet, so showing again keeps the
		// current selection.
		if (_currentNode == null) SetCurrentNode(0);
		
		base.OnShow();
	}

	protected override void OnHide()
	{
		UISystem.Instance.ModalListner = null;
		
		base.OnHide();
	}

	public override void ProcessMessage(UIElement sender, string message)
	{
		Debug.Log("PM");
		editingStateMachine.CallCustomFunction("ProcessMessage", new object[] { sender, message });
	}

	
	#region FileMenu
	
	private void ShowFileMenu()
	{
		_showingFileMenu = true;
		UISystem.Instance.GetElement("FileMenu").Show();
	}
	
	private void HideFileMenu()
	{
		_showingFileMenu = false;
		UISystem.Instance.GetElement("FileMenu").RequestHide();
	}
	
	private void ToggleFileMenu()
	{
		if (_showingFileMenu)
		{
			HideFileMenu();
		}
		else
		{
			ShowFileMenu();
		}
	}

	#endregion

	private void ShowCreateLevelMenu()
	{
		UISystem.Instance.GetElement("CreateLevel").Show();
	}
	
	private void HideCreateLevelMenu()
	{
		UISystem.Instance.GetElement("CreateLevel").RequestHide();
	}

	private void ShowSplineEditorMenu()
	{
		UISystem.Instance.GetElement("SplineEditorUI").Show();
	}
	
	private void HideSplineEditorMenu()
	{
		UISystem.Instance.GetElement("SplineEditorUI").RequestHide();
		// Besides requesting the hide, the element's component is switched off.
		UISystem.Instance.GetElement("SplineEditorUI").enabled = false;
	}

	
	
	public void SetCurrentNodeByLocation(float x)
	{
		SetCurrentNode(targetLandscape.GetNodeIndexAtX(x));
	}
	
	public void SetCurrentNode(int index)
	{
		// With no landscape or no nodes the call does nothing and the old selection stays.
		if (targetLandscape == null || targetLandscape.nodes == null || targetLandscape.nodes.Count == 0) return;
		
		// With 5 nodes, index 7 becomes 4 and -1 becomes 0, so Next and Previous stop at the ends.
		index = Mathf.Clamp(index, 0, targetLandscape.nodes.Count - 1);
		
		currentlySelectedNode = index;
		SetCurrentNode(targetLandscape.nodes[index]);
	}
	
	protected void SetCurrentNode(SplineLandscape.Node node)
	{
		_currentNode = node;
		
		// The index is recomputed from the node; a node not in the list gives -1.
		currentlySelectedNode = targetLandscape.nodes.IndexOf(node);		
	}
	
	protected void OnGUI()
	{
		Debug.Log("OnGUI");
		if (IsHidden) return;
		
		editingStateMachine.CallCustomFunction("OnGUI", null);
	}
	
	public override void UpdateUI(float deltaTime)
	{
		if (!enabled) return;

		
		editingStateMachine.Update(Time.deltaTime);

		if (_currentNode != null)
		{
			// Tangents are stored as offsets from the node, so each handle tip is pos plus tangent
			// before conversion to screen pixels.
			Vector2 nodePos = _gameCamera.WorldToScreenPoint(new Vector3(_currentNode.pos.x, _currentNode.pos.y, 0));
			Vector2[] nodeTangentPositions = new Vector2[] {
				_gameCamera.WorldToScreenPoint(new Vector3(_currentNode.pos.x + _currentNode.inTangent.x, _currentNode.pos.y + _currentNode.inTangent.y, 0)),
				_gameCamera.WorldToScreenPoint(new Vector3(_currentNode.pos.x + _currentNode.outTangent.x, _currentNode.pos.y + _currentNode.outTangent.y, 0))
			};
			
			if (InputManager.touchCount > 0)
			{
				InputManager.Touch touch = InputManager.GetTouch(0);
				Vector3 newNodePos = _gameCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
				
				// A node drag changes only the y coordinate; the node keeps its x.
				if (_draggingSelected)
				{
					newNodePos = _gameCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
					_currentNode.pos.y = newNodePos.y;
				}
				else
				{
					// A touch within 28 pixels of the node starts a node drag when no handle is
					// being dragged. Because this branch is the else of the drag check, the node
					// first moves on the following frame; meanwhile the tangent checks below see a
					// drag in progress and start none.
					if (Vector2.Distance(nodePos, touch.position) < 28 && DraggingAnyHandles() == false) _draggingSelected = true;

					if (_draggingTangent[0])
					{
						// The tangent becomes the offset from the node to the touch, e.g. node at
						// (10, 5) and touch at (12, 9) gives (2, 4).
						_currentNode.InTangent = new Vector2(newNodePos.x - _currentNode.pos.x, newNodePos.y - _currentNode.pos.y);
					}
					else if (Vector2.Distance(nodeTangentPositions[0], touch.position) < 24 && DraggingAnyHandles() == false)
					{
						// Handle tips use a 24 pixel radius, a little smaller than the node's 28.
						_draggingTangent[0] = true;
					}
					
					if (_draggingTangent[1])
					{
						_currentNode.OutTangent = new Vector2(newNodePos.x - _currentNode.pos.x, newNodePos.y - _currentNode.pos.y);
					}
					else if(Vector2.Distance(nodeTangentPositions[1], touch.position) < 24 && DraggingAnyHandles() == false)
					{
						_draggingTangent[1] = true;
					}
				}
			}
			else
			{
				// Lifting every touch ends all three drags.
				_draggingSelected = false;
				_draggingTangent[0] = false;
				_draggingTangent[1] = false;
			}
		}

		base.UpdateUI(deltaTime);
	}
	
	private bool DraggingAnyHandles()
	{
		return (_draggingSelected || _draggingTangent[0] || _draggingTangent[1]);
	}
	
	protected void UpdateCamera(Vector2 focusPos)
	{
		Vector3 thisPos = _gameCamera.transform.position;
		Vector3 focusCamPos = new Vector3(focusPos.x, focusPos.y, thisPos.z);
		
		// Counts as focused once the camera is within 0.25 units of the target.
		if (Vector3.Distance(thisPos, focusCamPos) < 0.25f) {
			_focussedOnNode = true;
		} else {
			_focussedOnNode = false;
		}
		
		// Moves one sixteenth of the way per call: from x = 0 toward x = 16 it reaches 1, then
		// 1.9375, and so on. The z coordinate stays put because the target reuses the current z.
		thisPos = ((thisPos * 15) + focusCamPos) / 16;
		
		_gameCamera.transform.position = thisPos;
	}

	

	//***********
	// State endpoints for external use
	
	public void StartNodeEditing()
	{
		if (editingStateMachine.CurrentState != "NodeEditing")
		{
			ChangeState("NodeEditing");
		}
	}
	
	public void StartCreateLevel()
	{
		Debug.Log("[LandscapeEditor] StartCreateLevel");
			
		// Both create states count as already creating, so a repeated call does not restart the
		// sequence.
		if (editingStateMachine.CurrentState != "CreateLevel" && editingStateMachine.CurrentState != "BeginCreateLevel")
		{
			ChangeState("BeginCreateLevel");
		}
	}
	
	public void EndEditing()
	{
		if (editingStateMachine.CurrentState != "Disabled")
		{
			ChangeState("Disabled");
		}
	}






	//***********
	// States for landscape editor...
	// - Disabled
	// - BeginCreateLevel
	// - CreateLevel
	// - NodeEditing
	//
	// Function names should be OnMyStateNameStateXXXX
	// XXXX can be Enter, Update, Exit or any other function called by
	// StateMachine.CallCustomFunction
	
	public void OnDisabledStateEnter()
	{
		HideFileMenu();
		// With enabled false, UpdateUI returns at once, so no state updates or dragging run while
		// disabled.
		enabled = false;
	}
	
	public void OnDisabledStateUpdate(float deltaTime)
	{
	}
	
	public void OnDisabledStateExit()
	{
		enabled = true;
		Show();
	}

	public void OnBeginCreateLevelStateEnter()
	{
		enabled = true;
		HideFileMenu();
		HideSplineEditorMenu();
	}
	
	public void OnBeginCreateLevelStateUpdate(float deltaTime)
	{
		Show();
		
		// Stays in BeginCreateLevel for at least 0.2 of the state timer, calling Show on each
		// update, before moving on.
		if (editingStateMachine.CurrentStateTime > .2f)
		{
			ChangeState("CreateLevel");
		}
	}
	
	public void OnBeginCreateLevelStateExit()
	{
	}
	
	public void OnCreateLevelStateEnter()
	{
		Debug.Log("[LandscapeEditor] CreateLevelStateEnter");
		
		_levelOptionsChosen = false;
		_levelOptionEnvironmentName = "";
		
		enabled = true;
		ShowCreateLevelMenu();
	}
	
	public void OnCreateLevelStateUpdate(float deltaTime)
	{
		Debug.Log("[LandscapeEditor] CreateLevelStateUpdate");

		if (_levelOptionsChosen)
		{
			string levelName = GameDatabase.Instance.GetValue<string>("NextLevelName");
			
			try
			{
				targetLandscape.LoadEnvironment(_levelOptionEnvironmentName);
				
				// The new level is written into targetLandscape, after the chosen environment has
				// been loaded into it.
				this.LevelGenerator.CreateLevel(levelName, 0.01f, 15f, 200, 0.1f, targetLandscape); 
				
				Debug.Log("Level creation complete, entering edit mode");
				
				SetCurrentNode(0);

				// The editor leaves to Disabled before the Level takes over editing.
				ChangeState("Disabled");
				
				Level.Instance.StartEditing();
	
			}
			catch (System.Exception ex)
			{
				// On any failure the exception is logged, the flag is cleared and the state stays
				// CreateLevel, so the user can choose again.
				Debug.LogException(ex);
				_levelOptionsChosen = false;
			}
		}
	}
	
	public void OnCreateLevelStateExit()
	{
		Debug.Log("[LandscapeEditor] CreateLevelStateExit");
		HideCreateLevelMenu();
	}

	public void OnCreateLevelStateProcessMessage(UIElement sender, string message)
	{
		Debug.Log("CLPM");
		if (message == "OnButtonPressed")
		{
			UIButton btn = sender as UIButton;
			
			switch (btn.onPressedMessage)
			{
				case "EnvironmentSelected":
					// The chosen environment is the name of the button object that was pressed.
					_levelOptionEnvironmentName = sender.name;
					break;
					
				case "Accept":
					// Check for valid inputs
					if (_levelOptionEnvironmentName != null && _levelOptionEnvironmentName.Length > 2)
					{
						_levelOptionsChosen = true;
					}
					break;
					
				case "Cancel":
					EndEditing();
					Level.Instance.QuitToMenu();
					break;
			}
		}
	}
	
	public void OnNodeEditingStateEnter()
	{
		Debug.Log("NodeEditingStateEnter");
		
		enabled = true;
		
		HideFileMenu();
		HideCreateLevelMenu();
		// Each entry builds a new LevelEditor, which swaps in a fresh camera controller on the
		// game camera.
		levelEditor = new LevelEditor(targetLandscape, _gameCamera);
	}
	
	public void OnNodeEditingStateUpdate(float deltaTime)
	{
	}
	
	public void OnNodeEditingStateExit()
	{
		Debug.Log("NodeEditExit");
		levelEditor.Destroy();
	}
	
	public void OnNodeEditingStateOnGUI()
	{
	}
	
	public void OnNodeEditingStateProcessMessage(UIElement sender, string message)
	{
		if (message == "OnButtonPressed")
		{
			// Buttons here are matched by object name, while CreateLevel matches on the button's
			// onPressedMessage.
			string name = sender.name;
			switch (name)
			{
				case "Next":
					// SetCurrentNode clamps the index, so pressing Next on the last node keeps it
					// selected.
					SetCurrentNode(currentlySelectedNode + 1);
					break;
				case "Previous":
					SetCurrentNode(currentlySelectedNode - 1);
					break;
				case "Play":
					// Leaving to Disabled first runs the NodeEditing exit, which removes the
					// camera controller before play starts.
					EndEditing();
					Level.Instance.StartPlaying();
					break;
				case "Quit":
					EndEditing();
					Level.Instance.QuitToMenu();
					break;
				case "FileButton":
					ToggleFileMenu();
					break;
				case "GenerateItems":
					this.LevelGenerator.GenerateLandscapeItems(targetLandscape); 
					break;
			}
		}
		else if (message == "OnValueChanged")
		{
			string name = sender.name;
			switch (name)
			{
				case "CameraZoom":
					break;
			}
		}
	}
}
