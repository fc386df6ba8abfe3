/*
 * Unity component calling InputManager.Update once per frame with Time.deltaTime.
 */
using UnityEngine;

namespace GarviRio
{
	public class InputManagerUpdater : MonoBehaviour
	{
		void Update()
		{
			GarviRio.InputManager.Update(Time.deltaTime);
		}
	}
}
