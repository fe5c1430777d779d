/*
 * Chooses passenger prefabs at random. ChooseRandomCharacterPrefab weights each enabled character
 * type by its base probability and scales that weight by rules checked against the target group's
 * z position, its tags and saved progress. It then cuts the weight sharply for types spawned
 * recently nearby and makes a weighted pick. ChooseHandCarCharacterPair draws from a fixed pair
 * list and accepts only pairs whose two members have both been dropped off before, unless the pair
 * is flagged always available. Reset must run before the first weighted pick, since it creates the
 * per-type record of last spawn positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterTypes : MonoBehaviour
{
	public enum e_characterRuleType {CurrentDistanceLessThan, CurrentDistanceMoreThan, BestDistanceLessThan, BestDistanceMoreThan, TotalDistanceLessThan, TotalDistanceMoreThan, TotalGamesPlayedLessThan, TotalGamesPlayedMoreThan, TargetHasTag, TargetDoesNotHaveTag, Unlocked, NotUnlocked};

	[System.Serializable]
	public class CharacterRule
	{
		/// <summary>
		/// Each rule whose condition holds multiplies the type's weight by probabilityScale; the
		/// "MoreThan" variants test with &gt;=, so a value equal to ruleParam counts as more.
		/// </summary>
		public e_characterRuleType ruleType;
		/// <summary>
		/// A distance, score or game-count threshold, or, for tag and unlock rules, an integer
		/// truncated from this float and used as a tag or character id.
		/// </summary>
		public float ruleParam;
		public float probabilityScale;
	}

	[System.Serializable]
	public class CharacterType
	{
		public string editorName;
		public string nameKey;
		public GameObject prefab;

		public bool enabled;
		public float probability;

		public CharacterRule[] rules;
		
		public bool expandInEditor;
	}
	
	[System.Serializable]
	public class CharacterPair
	{
		public int index1;
		public int index2;
		public bool alwaysAvailable;
	}

	public CharacterType[] characterTypes;
	public CharacterPair[] characterPairs;

	
	/// <summary>
	/// Maps a character type index to the z position where it last spawned; it is filled only by
	/// ChooseRandomCharacterPrefab.
	/// </summary>
	private Dictionary<int, float> lastSpawnZ;


	/// <summary>
	/// Creates the spawn history on first call and empties it on later calls;
	/// ChooseRandomCharacterPrefab reads the dictionary unconditionally, so this must run first.
	/// </summary>
	public void Reset()
	{
		if (lastSpawnZ == null)
		{
			lastSpawnZ = new Dictionary<int, float>(characterTypes.Length);
		}
		else
		{
			lastSpawnZ.Clear();
		}
	}
	
	public int GetNumCharacterTypes()
	{
		return characterTypes.Length;
	}

	public string GetCharacterName(int characterID)
	{
		return SmartLocalization.LanguageManager.Instance.GetTextValue(characterTypes[characterID].nameKey);
	}

	public GameObject GetCharacterPrefab(int characterID)
	{
		return characterTypes[characterID].prefab;
	}

	public void ChooseHandCarCharacterPair(out GameObject characterPrefab1, out GameObject characterPrefab2)
	{
		int passengerID1;
		int passengerID2;
		bool alwaysAvailable;
		bool char1Met;
		bool char2Met;
		
		// Redraws until a pair qualifies; characterPairs needs at least one pair that is always
		// available or whose members have both been met, as the loop exits only on such a draw.
		do
		{
			int pairIndex = Random.Range(0, characterPairs.Length);
			passengerID1 = characterPairs[pairIndex].index1;
			passengerID2 = characterPairs[pairIndex].index2;
			alwaysAvailable = characterPairs[pairIndex].alwaysAvailable;
			
			char1Met = CLsaveData.GetInstance().GetPassengerTimesDroppedOff(passengerID1) > 0;
			char2Met = CLsaveData.GetInstance().GetPassengerTimesDroppedOff(passengerID2) > 0;
		}
		while ((!char1Met || !char2Met) && !alwaysAvailable);

		Debug.Log("Chose characters " + passengerID1 + " (" + characterTypes[passengerID1].editorName + ") and " + passengerID2 + " (" + characterTypes[passengerID2].editorName + ")");

		characterPrefab1 = characterTypes[passengerID1].prefab;
		characterPrefab2 = characterTypes[passengerID2].prefab;
	}

	/// <summary>
	/// Worked example: base probability 1 with a CurrentDistanceMoreThan rule (param 100, scale 2)
	/// at z=150 gives weight 2. If that type last spawned at z=130, the gap of 20 is under 30, so
	/// the weight becomes 0.02.
	/// </summary>
	public GameObject ChooseRandomCharacterPrefab(CharacterGroup target, out int characterID)
	{
		float zdist = target.transform.position.z;
		
		float[] characterProbabilities = new float[characterTypes.Length];
		float totalProbabilityInRange = 0.0f;
		int i = 0;
		foreach (CharacterType ct in characterTypes)
		{
			// Disabled types keep weight 0, which the selection loop skips.
			characterProbabilities[i] = 0.0f;
			
			if (ct.enabled)
			{
				float prob = ct.probability;

				foreach (CharacterRule rule in ct.rules)
				{
					switch (rule.ruleType)
					{
					case e_characterRuleType.CurrentDistanceLessThan:
						if (zdist < rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.CurrentDistanceMoreThan:
						if (zdist >= rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
						
					case e_characterRuleType.BestDistanceLessThan:
						if (CLsaveData.GetInstance().bestScore < rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.BestDistanceMoreThan:
						if (CLsaveData.GetInstance().bestScore >= rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;

					case e_characterRuleType.TotalDistanceLessThan:
						if (CLsaveData.GetInstance().totalDistanceTravelledForward < rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.TotalDistanceMoreThan:
						if (CLsaveData.GetInstance().totalDistanceTravelledForward >= rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
						
					case e_characterRuleType.TotalGamesPlayedLessThan:
						if (CLsaveData.GetInstance().totalGamesPlayed < rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.TotalGamesPlayedMoreThan:
						if (CLsaveData.GetInstance().totalGamesPlayed >= rule.ruleParam)
						{	prob *= rule.probabilityScale;	}
						break;
						
					case e_characterRuleType.TargetHasTag:
						// The float parameter is truncated to int and read as a group tag value.
						CharacterGroup.e_characterGroupTag hasTag = (CharacterGroup.e_characterGroupTag)(int)rule.ruleParam;
						if (target.HasTag(hasTag))
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.TargetDoesNotHaveTag:
						CharacterGroup.e_characterGroupTag dnHasTag = (CharacterGroup.e_characterGroupTag)(int)rule.ruleParam;
						if (!target.HasTag(dnHasTag))
						{	prob *= rule.probabilityScale;	}
						break;

					case e_characterRuleType.Unlocked:
						int unlockedCharacter = (int)rule.ruleParam;
						if (CLsaveData.GetInstance().IsUnlocked(unlockedCharacter))
						{	prob *= rule.probabilityScale;	}
						break;
					case e_characterRuleType.NotUnlocked:
						int notUnlockedCharacter = (int)rule.ruleParam;
						if (!CLsaveData.GetInstance().IsUnlocked(notUnlockedCharacter))
						{	prob *= rule.probabilityScale;	}
						break;
						
					default:
						Debug.LogError("Unknown rule type");
						break;
					}
				}

				// Only a gap ahead of the last spawn counts as distance; a negative gap, for a
				// target behind the last spawn, also falls into the strongest 0.0001 reduction.
				if (lastSpawnZ.ContainsKey(i))
				{
					float zDiff = zdist - lastSpawnZ[i];
					
					if (zDiff < 2f)
					{
						prob *= 0.0001f;
					}
					else if (zDiff < 30f)
					{
						prob *= 0.01f;
					}
					else if (zDiff < 60f)
					{
						prob *= 0.1f;
					}
				}
				
				characterProbabilities[i] = prob;
				totalProbabilityInRange += prob;
			}
			
			++i;
		}
		
		// Roulette pick over accumulated weights. With weights [0.5, 0, 1.5] and a draw of 1.2,
		// index 0 fails (1.2 > 0.5) and adds 0.5, index 1 is skipped, and index 2 succeeds because
		// 1.2 <= 2.0.
		float rndValue = Random.Range(0, totalProbabilityInRange);
		float minProbability = 0.0f;
		for (i = 0; i < characterTypes.Length; ++i)
		{
			float characterProbability = characterProbabilities[i];
			
			if (characterProbability > 0.0f)
			{
				if (rndValue <= (minProbability + characterProbability))
				{
					characterID = i;
					// Records the spawn position so the next picks for this type are damped.
					lastSpawnZ[characterID] = zdist;
					
					return characterTypes[i].prefab;
				}
				else
				{
					minProbability += characterProbability;
				}
			}
		}
		
		// Reached when every weight is zero, for example when no type is enabled or all rules
		// scaled to 0; type 0 is returned and recorded anyway.
		Debug.LogError("No valid character available!");
		characterID = 0;
		
		lastSpawnZ[characterID] = zdist;
		return characterTypes[0].prefab;
	}
}
