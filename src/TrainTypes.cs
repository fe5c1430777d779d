using UnityEngine;

/// <summary>
/// The table of train types. trainTypes[0] is the free starter train; the array order is the
/// order of the train screen. Lookups scan the array, so they work before this component's Start.
/// </summary>
public class TrainTypes : MonoBehaviour
{
	[System.Serializable]
	public class TrainType
	{
		public int trainID;			// unique and stable, saved with the owned trains
		public int unlockID;		// same ID space as CLlongTermObjectives and GroundData
		public string editorLabel;
		public string trainNameKey;

		public int trainCost;
		public int extraCarriageCost;
		public int startCarriages;
		public int maxCarriages;
		public int startCoalCars;

		public int distanceBeforeRefuel;	// score units
		public int distanceBeforeRepair;	// score units
		public int minutesToRefuel;			// wait for a free refuel
		public int minutesToRepair;			// wait for a free repair
		public int refuelCostEmpty;			// coins to refuel from empty; 0 means free
		public int repairCostBroken;		// coins to repair from broken; 0 means free

		public GameObject prefab_sprite_engine;
		public GameObject prefab_sprite_coal_car;
		public GameObject prefab_sprite_carriage;

		/// <summary>
		/// Coins to fill the tank, in proportion to the fuel missing. Example: 40 from empty costs
		/// 32 at 20 percent.
		/// </summary>
		public int GetRefuelCost(int fuelPercent)
		{
			return Mathf.CeilToInt(refuelCostEmpty * (100 - fuelPercent) / 100.0f);
		}

		/// <summary>
		/// Coins to repair, in proportion to the repair missing, as for fuel.
		/// </summary>
		public int GetRepairCost(int repairPercent)
		{
			return Mathf.CeilToInt(repairCostBroken * (100 - repairPercent) / 100.0f);
		}

		/// <summary>
		/// Two passengers per carriage.
		/// </summary>
		public int GetMaxPassengers()
		{
			return maxCarriages * 2;
		}

		public int GetMinPassengers()
		{
			return startCarriages * 2;
		}
	}

	public TrainType[] trainTypes;

	/// <summary>
	/// The type with this trainID, or null.
	/// </summary>
	public TrainType GetTrainType(int trainID)
	{
		foreach (TrainType trainType in trainTypes)
		{
			if (trainType.trainID == trainID)
			{
				return trainType;
			}
		}
		return null;
	}

	/// <summary>
	/// The trainID of the type unlocked by this unlock ID, or -1 when it unlocks no train.
	/// </summary>
	public int GetTrainIDFromUnlockID(int unlockID)
	{
		foreach (TrainType trainType in trainTypes)
		{
			if (trainType.unlockID == unlockID)
			{
				return trainType.trainID;
			}
		}
		return -1;
	}
}
