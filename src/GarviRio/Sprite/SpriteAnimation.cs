/*
 * Starts the named animation on this object's WorldSprite at Start, with the set speed and
 * looping.
 */
using UnityEngine;

namespace GarviRio.Sprite {
public class SpriteAnimation : MonoBehaviour {

	public string animationName;
	
	public float speed = 1;
	public bool looping = true;
	
	protected void Start() {
		WorldSprite worldSprite = GetComponent<WorldSprite>();
		if (worldSprite!=null) {
			worldSprite.PlayAnimation(animationName, speed, looping);
		}
	}

}

}
