/*
 * Picks one configured free gift by weighted random choice, using each entry's integer probability
 * as its weight.
 */
using UnityEngine;

public class CLfreeGifts : MonoBehaviour
{
    public enum e_freeGiftType
    {
        Coins,
        ExtraCarriage,
        TimedCoinMultiplier,
        TrainRefuel,
        TrainRepair
    }

    [System.Serializable]
    public class FreeGift
    {
        public string editorLabel;
        public string nameKey;
        public string subtitleKey;
        public GameObject prefab;
        public e_freeGiftType type;
        public int parameter;
        public int parameter2;
        public int probability;
    }

    public FreeGift[] freeGifts;
    
	public FreeGift ChooseFreeGift()
	{
        // Thresholds hold running sums: weights 5, 0, 3 give 5, 5, 8, and a roll of 6 picks the
        // third entry. A zero weight adds no range, so the loop never picks that entry.
        float[] thresholds = new float[freeGifts.Length];
        float total = 0.0f;
        for (int i = 0;i < freeGifts.Length;i ++)
        {
            float probability = freeGifts[i].probability;

            //Disallow extra carriage if at max num permitted
            if (freeGifts[i].type == e_freeGiftType.ExtraCarriage && !CLsaveData.GetInstance().currentTrain.CanAddCarriage())
            {
                probability = 0;
            }
            
            total += probability;
            thresholds[i] = total;
        }

        float dice = Random.Range(0.0f, total);
        for (int i = 0;i < freeGifts.Length;i ++)
        {
            if (dice < thresholds[i])
            {                
                return freeGifts[i];
            }
        }

        // Reached when the total is 0, or when the roll equals the total, since Unity's float
        // Random.Range can return its maximum. An empty array makes this index throw.
        return freeGifts[0];
    }
}
