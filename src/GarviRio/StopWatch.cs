/*
 * Accumulates the time passed to Update while started, counting up without limit or down from the
 * initial value to a floor of 0.
 */
using UnityEngine;

namespace GarviRio
{
	public class StopWatch 
	{
		private float currentTime = 0;
		private float initialValue = 0;
		private bool countDown = false;
		private bool isRunning = false;
		private bool useFixedUpdate = false;
		
		public float CurrentTime { get {return currentTime; } }
		
		public StopWatch()
		{
			initialValue = 0.0f;
			currentTime = 0.0f;
			countDown = false;
			useFixedUpdate = false;
			isRunning = false;	
		}
		
		public StopWatch(float initialValue, bool countDown, bool useFixedUpdate)
		{
			this.initialValue = initialValue;
			this.currentTime = initialValue;
			this.countDown = countDown;
			this.useFixedUpdate = useFixedUpdate;
			this.isRunning = false;
		}
		
		public void Update(float deltaTime)
		{
			if(isRunning)
			{
				if(countDown)
				{
					currentTime -= deltaTime;
					// Counting down from 3, Update(5) stops at 0, not -2.
					if(currentTime < 0)
					{
						currentTime = 0;
					}
				}
				else
				{
					currentTime += deltaTime;
				}
			}	
		}
		
		public void Start()
		{
			this.isRunning = true;
		}
		
		public void Stop()
		{
			this.isRunning = false;
		}
		
		public void Reset()
		{
			// Restores the initial value without changing whether it is running.
			this.currentTime = this.initialValue;
		}
		
		public void AddTime(float timeInSeconds)
		{
			// Applies even when stopped and is not clamped.
			this.currentTime += timeInSeconds;
		}
	}
}
