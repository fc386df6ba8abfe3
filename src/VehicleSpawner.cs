using System.Linq;
using UnityEngine;
using GarviRio;

/// <summary>
/// Builds the selected vehicle at its own position from the part choices saved in the
/// GameDatabase ("SelectedVehicle", then the vehicle name plus "Wheel" or "Engine").
/// </summary>
public class VehicleSpawner : MonoBehaviour
{
	private VehicleParts.VehicleDefintion vehicleDefinition;
	private Vehicle vehicle;

	public VehicleParts.VehicleDefintion VehicleDefinition
	{
		get
		{
			if (vehicleDefinition == null)
			{
				Respawn();
			}
			return vehicleDefinition;
		}
	}

	public Vehicle Vehicle
	{
		get
		{
			if (vehicle == null)
			{
				Respawn();
			}
			return vehicle;
		}
	}

	public static void LoadStaticResources()
	{
		VehicleParts.Load();
	}

	public void Respawn()
	{
		GameDatabase database = GameDatabase.Instance;
		VehicleParts parts = VehicleParts.Instance;
		string vehicleName = database.GetValue<string>("SelectedVehicle");

		// A vehicle never chosen in the garage has no stored parts yet.
		if (database.GetValue<string>(vehicleName + "Engine") == null)
		{
			parts.LoadDefaultsForVehicle(vehicleName);
		}

		string wheelName = database.GetValue<string>(vehicleName + "Wheel");
		string engineName = database.GetValue<string>(vehicleName + "Engine");

		vehicleDefinition = new VehicleParts.VehicleDefintion();
		vehicleDefinition.setupInfo = parts.vehicles.First(v => v.name == vehicleName);
		vehicleDefinition.wheelFront = parts.wheels.First(p => p.name == wheelName);
		vehicleDefinition.engine = parts.engines.First(p => p.name == engineName);

		if (vehicle != null)
		{
			DestroyImmediate(vehicle.gameObject);
		}
		GameObject vehicleObject = new GameObject(vehicleName, typeof(Vehicle));
		vehicleObject.transform.parent = transform;
		vehicleObject.transform.localPosition = Vector3.zero;
		vehicle = vehicleObject.GetComponent<Vehicle>();
		vehicle.Build(vehicleDefinition);
	}
}
