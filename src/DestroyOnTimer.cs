/*
 * Each Update subtracts the frame time from timer and destroys this GameObject once timer reaches
 * zero or below.
 */
using UnityEngine;

public class DestroyOnTimer : MonoBehaviour {
	public float timer;
	
	public void Update()
	{
		timer -= Time.deltaTime;
		if(timer <= 0)
		{
			Destroy(this.gameObject);
		}
	}
}
