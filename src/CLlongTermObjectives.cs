using UnityEngine;

/// <summary>
/// The long-term objectives: drop off enough passengers in total to earn each reward in turn.
/// The array order is the unlock order. Lookups scan the array, so they work before this
/// component's Start.
/// </summary>
public class CLlongTermObjectives : MonoBehaviour
{
	public enum e_longTermRewardType
	{
		Unlock_Desert,
		Unlock_Ice,
		Unlock_Mech,
		Unlock_Beach,
		Unlock_Medieval,
		Unlock_Military,
		Unlock_City,
		Unlock_Cave,
		Unlock_ToyTown,
		Unlock_Train		// the train whose TrainType.unlockID is this objective's unlockID
	}

	[System.Serializable]
	public class LongTermObjective
	{
		public string editorLabel;
		public bool enabled;
		public int unlockID;			// 1 and up; a ground's unlockID or a train's unlockID
		public int passengersRequired;	// passengers to drop off, counted from the previous unlock
		public e_longTermRewardType rewardType;
	}

	public LongTermObjective[] longTermObjectives;

	/// <summary>
	/// The objective with this unlock ID, or null.
	/// </summary>
	public LongTermObjective GetObjectiveFromUnlockID(int unlockID)
	{
		foreach (LongTermObjective objective in longTermObjectives)
		{
			if (objective.unlockID == unlockID)
			{
				return objective;
			}
		}
		return null;
	}

	/// <summary>
	/// True if an enabled objective gives this reward.
	/// </summary>
	public bool IsRewardTypeEnabled(e_longTermRewardType rewardType)
	{
		foreach (LongTermObjective objective in longTermObjectives)
		{
			if (objective.rewardType == rewardType && objective.enabled)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The unlock ID of the first objective giving this reward, or 0 when none does.
	/// </summary>
	public int GetUnlockIDForRewardType(e_longTermRewardType rewardType)
	{
		foreach (LongTermObjective objective in longTermObjectives)
		{
			if (objective.rewardType == rewardType)
			{
				return objective.unlockID;
			}
		}
		return 0;
	}
}
