using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GarviRio;

/// <summary>
/// The garage's catalogue: cars, wheels, engines and panel kits, read from the VehicleParts
/// resource. Each part's upgrade level is stored in the GameDatabase under its PurchaseKey.
/// </summary>
public class VehicleParts
{
	public class Part
	{
		public string name;
		public int cost;
		public int level;
		public string icon;
		public int increments;

		/// <summary>
		/// The database key prefix for this part, e.g. "Engine_V8"; "_Purchased" and
		/// "_UpgradeLevel" are added to it.
		/// </summary>
		public string PurchaseKey
		{
			get { return GetType().Name + "_" + name; }
		}
	}

	public class VehicleSetup : Part
	{
		public float handling;
		public float maxHandling;
		/// <summary>
		/// Null means every engine fits.
		/// </summary>
		public List<string> availableEngines;
		public List<string> availablePanelKits;
		public string defaultWheel;
		public string defaultEngine;
		public string defaultPanelKit;
	}

	public class Engine : Part
	{
		public float torque;
		public float maxTorque;
		public float speed;
		public float maxSpeed;
	}

	public class Wheel : Part
	{
		public float grip;
		public float maxGrip;
	}

	public class PanelKit : Part
	{
	}

	/// <summary>
	/// The parts a spawned vehicle is built from.
	/// </summary>
	public class VehicleDefintion
	{
		public VehicleSetup setupInfo;
		public Engine engine;
		public Wheel wheelFront;
	}

	private const string resourceName = "VehicleParts";

	public List<VehicleSetup> vehicles;
	public List<Wheel> wheels;
	public List<Engine> engines;
	public List<PanelKit> panelKits;

	private static VehicleParts instance;

	/// <summary>
	/// Loads the resource on first use.
	/// </summary>
	public static VehicleParts Instance
	{
		get
		{
			if (instance == null)
			{
				Load();
			}
			return instance;
		}
	}

	public static void Load()
	{
		TextAsset textAsset = Resources.Load(resourceName) as TextAsset;
		instance = Serializer.Deserialize<VehicleParts>(textAsset.text);
	}

	/// <summary>
	/// Stores the vehicle's default wheel, engine and panel kit as its chosen parts, under the
	/// keys GarageController writes: the vehicle name plus the part type.
	/// </summary>
	public void LoadDefaultsForVehicle(string vehicleName)
	{
		VehicleSetup setup = vehicles.First(v => v.name == vehicleName);
		GameDatabase.Instance.SetValue(vehicleName + "Wheel", setup.defaultWheel);
		GameDatabase.Instance.SetValue(vehicleName + "Engine", setup.defaultEngine);
		GameDatabase.Instance.SetValue(vehicleName + "PanelKit", setup.defaultPanelKit);
	}

	/// <summary>
	/// Moves value toward max by the part's stored upgrade level out of its increments. For
	/// example, grip 0.6 of max 1.0 at level 2 of 4 gives 0.8.
	/// </summary>
	public static float CalculateUpgradedParam(Part part, float value, float max)
	{
		int upgradeLevel;
		if (part.increments <= 0 || !GameDatabase.Instance.TryGetValue<int>(part.PurchaseKey + "_UpgradeLevel", out upgradeLevel))
		{
			return value;
		}
		return value + (max - value) * upgradeLevel / part.increments;
	}
}
