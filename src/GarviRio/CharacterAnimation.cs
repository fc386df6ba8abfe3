/*
 * The constructor and all three methods have empty bodies, so creating one or calling its methods
 * changes no state.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace GarviRio
{
	public class CharacterAnimation {
		public CharacterAnimation(string animationName)
		{
			
		}
		
		public void ChangeAnimation(string sequenceName)
		{
		}
		
		public void Update(float deltaTime)
		{
		}
		
		public void SetAnimationSpeed(float speed)
		{
			
		}
	}
}
