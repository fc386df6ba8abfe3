/*
 * Shows a bar meter made of WorldSprite segments, lighting a share of them in proportion to value
 * over totalValue. It can switch for a set time to an alternating on/off flash. Its Idle and
 * AlternateFlash handlers follow the OnStateEnter/Update/Exit naming used with the StateMachine.
 * Idle draws the proportional bar. AlternateFlash swaps the pattern every 1/rate seconds until
 * totalTime has passed, then returns to Idle, whose exit and entry both redraw the bar.
 */
using UnityEngine;
using System.Collections.Generic;
using GarviRio.Sprite;
using GarviRio;

namespace GarviRio
{
public class SegmentMeter : MonoBehaviour {
	
	public int			value = 0;
	
	public int totalValue;
	public int numSegments = 8;

	public Vector3 segmentOffset = new Vector3(0, 1, 0);
	
	public string spriteNameOn;
	public string spriteNameOff;
	
	public float scale;

	protected float flashTime;
	protected int flashPhase;
	protected float flashPhaseTimer;
	protected float flashRate;
	
	List<WorldSprite> sprites = new List<WorldSprite>();
	
	protected StateMachine _stateMachine;
	
	protected void Awake()
	{
		// Built in Awake, which runs before any Start, so other components can call SetValue or
		// BeginAlternateFlash from their Start.
		_stateMachine = new StateMachine(this, "Idle");
	}
	
	protected void Start () 
	{
		sprites = new List<WorldSprite>();
		
		for(int i = 0; i < numSegments; i++)
		{
			
			GameObject newSpriteGO = new GameObject("Segment" + i.ToString(), typeof(WorldSprite));
			WorldSprite newSprite = newSpriteGO.GetComponent<WorldSprite>();
			newSpriteGO.transform.parent = this.transform;
			
			// Assumes the meter has a parent transform, whose layer each segment copies.
			newSpriteGO.layer = transform.parent.gameObject.layer;
			
			// Start creates the segments but gives them no sprite; they get one on the next
			// SetValue while Idle or on a state change.
			sprites.Add(newSprite);
		}
	}
	
	protected void Update () 
	{
		_stateMachine.Update(Time.deltaTime);
	}
	
	public void BeginAlternateFlash(float rate, float totalTime)
	{
		// Turns flashes per second into seconds per phase: a rate of 4 gives 0.25 s.
		flashRate = 1.0f / rate;
		
		flashTime = totalTime;
		
		_stateMachine.ChangeState("AlternateFlash");
	}
	
	protected void UpdateSprites()
	{
		Vector3 currOffset = Vector3.zero;
		
		// For example, value 3 of 10 on 8 segments gives 2.4, which rounds to 2 lit segments.
		int numSpritesToTurnOn = Mathf.RoundToInt( (float)value / (float)totalValue * (float)numSegments );
		
		for(int i = 0; i < sprites.Count; i++)
		{
			WorldSprite segment = sprites[i];
			string newState = spriteNameOff;
			
			if(i < numSpritesToTurnOn)
			{
				newState = spriteNameOn;
			}
			
			segment.scale = scale;
			segment.Create(newState);
			segment.transform.localPosition = currOffset;
			
			currOffset += segmentOffset;
		}
	}

	protected void UpdateSpritesAlternateFlash(int phase)
	{
		Vector3 currOffset = Vector3.zero;
		
		for(int i = 0; i < sprites.Count; i++)
		{
			WorldSprite segment = sprites[i];
			string newState = spriteNameOff;
			
			// Phase 0 lights the even-indexed segments and phase 1 the odd ones, so each phase
			// step swaps the pattern.
			if(((phase + i) & 1) == 0)//even
			{
				newState = spriteNameOn;
			}
			
			segment.scale = scale;
			segment.Create(newState);
			segment.transform.localPosition = currOffset;
			
			currOffset += segmentOffset;
		}
	}
	
	public void SetValue(int newValue, int newTotalValue)
	{		
		// A negative total becomes 0, and the value is kept within 0 to totalValue.
		totalValue = Mathf.Max(newTotalValue, 0);
		value = Mathf.Clamp(newValue, 0, totalValue);

		//If we're in the normal state, update the sprites
		if(_stateMachine.CurrentState == "Idle")
		{
			// While flashing, the new value is only stored; leaving AlternateFlash redraws it
			// through UpdateSprites.
			UpdateSprites();
		}
	}
	
	public void Hide()
	{
		// Does not change state, so the next redraw from SetValue or a flash step shows the
		// segments again.
		foreach(WorldSprite sprite in sprites)
		{
			sprite.Hide();
		}
	}
	
	#region Segment Meter State Machine
	
	//Idle State
	public void OnIdleStateEnter()
	{
		UpdateSprites();
	}
	
	public void OnIdleStateUpdate(float deltaTime)
	{
		
	}
	
	public void OnIdleStateExit()
	{
		
	}
	
	//AlternateFlash State
	public void OnAlternateFlashStateEnter()
	{
		flashPhase = 0;
		flashPhaseTimer = 0;
		
		UpdateSpritesAlternateFlash(flashPhase);
	}
	
	public void OnAlternateFlashStateUpdate(float deltaTime)
	{
		flashPhaseTimer += deltaTime;
		
		// Subtracting keeps the leftover time so that phases don't drift, and at most one phase
		// step happens per frame even after a long frame.
		if(flashPhaseTimer > flashRate)
		{
			flashPhaseTimer -= flashRate;
			
			flashPhase++;
			
			UpdateSpritesAlternateFlash(flashPhase);
		}
		
		// totalTime is measured against the time spent in this state, not against the number of
		// phases.
		if(_stateMachine.CurrentStateTime > flashTime)
		{
			_stateMachine.ChangeState("Idle");
		}
	}
	
	public void OnAlternateFlashStateExit()
	{
		UpdateSprites();
	}
	
	#endregion
}
}
