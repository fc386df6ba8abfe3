using UnityEngine;
using GarviRio.Sprite;

/// <summary>
/// A spawned vehicle: its body and wheel sprites from the chosen parts, and its engine effects.
/// </summary>
public class Vehicle : MonoBehaviour
{
	private GameObject engineFire;

	public void Build(VehicleParts.VehicleDefintion definition)
	{
		AddSprite("Body", definition.setupInfo.icon, Vector3.zero);
		AddSprite("WheelFront", definition.wheelFront.icon, new Vector3(1.0f, -0.5f, -0.1f));
		AddSprite("WheelRear", definition.wheelFront.icon, new Vector3(-1.0f, -0.5f, -0.1f));
	}

	/// <summary>
	/// A one-off explosion over the engine, gone after a second.
	/// </summary>
	public void CreateEngineExplosionEffect()
	{
		GameObject explosion = AddSprite("EngineExplosion", "Explosion", new Vector3(0.5f, 0.0f, -0.2f));
		explosion.AddComponent<DestroyOnTimer>().timer = 1.0f;
	}

	/// <summary>
	/// Engine fire that burns until the vehicle is respawned.
	/// </summary>
	public void BeginEngineFireEffect()
	{
		if (engineFire == null)
		{
			engineFire = AddSprite("EngineFire", "Fire", new Vector3(0.5f, 0.2f, -0.2f));
		}
	}

	private GameObject AddSprite(string objectName, string spriteName, Vector3 localPosition)
	{
		GameObject spriteObject = new GameObject(objectName, typeof(WorldSprite));
		spriteObject.transform.parent = transform;
		spriteObject.transform.localPosition = localPosition;
		spriteObject.GetComponent<WorldSprite>().Create(spriteName);
		return spriteObject;
	}
}
