/*
 * Holds serialized ground configuration with no behaviour of its own. It keeps the list of ground
 * types, plus the enums and data classes for edge types, tags, placement rules and per-prefab
 * settings that other code uses to choose and place ground pieces.
 */
using UnityEngine;

public class GroundData : MonoBehaviour
{
	public GroundType[] groundTypes;
	
	public enum e_edgeType
	{
		Alpine,
		Desert,
		Ice,
		Mech,
		Medieval,
		Beach,
		Military,
		City,
        Cave,
        ToyTown,
		
		/// <summary>
		/// Unity stores serialized enum fields by their integer value. These placeholders pin every
		/// later member to a fixed number: TransitionMid is 19, AlpineForest1 is 20, and
		/// EdgeType35_SPARE is 35, which matches its name.
		/// </summary>
		EdgeType10_DO_NOT_USE,
		EdgeType11_DO_NOT_USE,
		EdgeType12_DO_NOT_USE,
		EdgeType13_DO_NOT_USE,
		EdgeType14_DO_NOT_USE,
		EdgeType15_DO_NOT_USE,
        EdgeType16_DO_NOT_USE,
        EdgeType17_DO_NOT_USE,
        EdgeType18_DO_NOT_USE,

		// Keep these at bottom, maintain full count above it
		TransitionMid,

		AlpineForest1,
		AlpineForest2,
        AlpineForest3,

		DesertPaths,
		DesertFences1,
        DesertFences2,

		IceMaze,
        
        MechMaze,
        MechDoors1,
        MechDoors2,

		MilitaryBaseMaze,
        MedievalMaze,
        CityMaze,

        /// <summary>
        /// The spare members reserve the numbers 33 to 35 for new edge types, so adding one does
        /// not shift EdgeType_UNDEFINED or any stored value.
        /// </summary>
        EdgeType33_SPARE,
        EdgeType34_SPARE,
        EdgeType35_SPARE,
		
		EdgeType_UNDEFINED = 9999999	// Represents the type we use for auto - we have no data but this means it will be used as a fallback value so Start is always initialised with the value of End
	}
	
	public enum e_groundTag
	{
		T0_DropOffStation,
		T1_Balloon,
		T2_Clouds,
		T3_MajorTransition,
		T4_MinorTransition,
		T5_MazeStart,
		T6_MazeEnd,
		T7_MechDoorsTutorial,
		T8_CrossingOrBarge,
		T9_IndividualDesertFence,
		T10_MedievalSideTunnel,
		T11_MedievalCrossSection,
		T12_MilitaryFences,
		T13_BeachBoardwalk,

		/// <summary>
		/// The exit tags are pinned to 100 and above, so adding more T-numbered tags above them
		/// does not renumber the exits in serialized data.
		/// </summary>
		T100_AlpineExit = 100,
		T101_DesertExit = 101,
		T102_IceExit = 102,
		T103_MechExit = 103,
		T104_MedievalExit = 104,
		T105_BeachExit = 105,
		T106_MilitaryExit = 106,
		T107_CityExit = 107
	}
	
	public enum e_groundRuleType
	{
		LessThanZDistanceFromStart,
		MoreThanZDistanceFromStart,
		
		NextGroundTypeIsNotLoaded,
		GroundTypeIsNotLoaded,
		
		DEPRECATED_ShouldNotSpawnCharacters,
		
		LessThanZDistanceFromTag,
		MoreThanZDistanceFromTag,
		
		ShouldNotSpawnDropOffStation,
		
		GroundTypeIsNotUnlocked,
		TagHasNotYetAppeared,
		TagHasAppeared,
		
		LessThanPassengersPickedUpSoFar,
		MoreThanPassengersPickedUpSoFar
	}

	//-----------------------------------
	
	[System.Serializable]
	public struct GroundType
	{
		public string		editorLabel;
		public string		nameKey;
		public Sprite		sprite;
        public Sprite       sprite_outline;
		public string		assetBundleName;
		public string		dataPrefabPath;
		public LightSettings normalLightSettings;
        public int			unlockID;		// Unique identifier for the purchase
        public int			unlockCost;
        public bool			enabled;
	}
	
	[System.Serializable]
	public class LightSettings
	{
		public Color ambientColor;
		/// <summary>
		/// The Range attributes only limit the Inspector sliders. Values set from code are not
		/// clamped.
		/// </summary>
		[Range(0,8)]
		public float ambientIntensity;
		
		public Color lightColor;
		[Range(0,8)]
		public float lightIntensity;
		
		[Range(0,1)]
		public float shadowStrength;
	}

	[System.Serializable]
	public class GroundRule
	{
		public e_groundRuleType ruleType;
		public float ruleParam;
		/// <summary>
		/// The meanings of ruleParam and otherPrefabNum depend on ruleType and are interpreted by
		/// the code that evaluates the rules.
		/// </summary>
		public int otherPrefabNum;

		public float probabilityScale;
	}
	
	[System.Serializable]
	public class GroundPrefab
	{
		public GameObject prefab;
		public bool enabled;
        public bool isFunnel;
		public e_groundTag[] tags;
		public e_edgeType startEdgeType;
		public e_edgeType endEdgeType;

		public float probability;
		public float minZfirst;
		public float minZbetween;

		public GroundRule[] groundRules;
		
		// Editor use only
		
		public bool expandInEditor;
	}
}
