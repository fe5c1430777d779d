using System.Collections.Generic;

/// <summary>
/// The coin packs the coin store offers: the enabled Coins IAPs of CLpurchaseManager, in their
/// order from the smallest, so the first is the Starter pack.
/// </summary>
public class CoinStoreData
{
	public class CoinPack
	{
		public enum CoinPackType
		{
			Starter
		}

		public CLpurchaseManager.IAPinfo iap;

		public int coins { get { return iap.itemParam; } }
	}

	public CoinPack[] coinPacks;

	public CoinStoreData (CLpurchaseManager.IAPinfo[] iaps)
	{
		List<CoinPack> packs = new List<CoinPack>();
		foreach (CLpurchaseManager.IAPinfo iap in iaps)
		{
			if (iap.enabled && iap.itemType == CLpurchaseManager.e_itemType.Coins)
			{
				CoinPack pack = new CoinPack();
				pack.iap = iap;
				packs.Add(pack);
			}
		}
		coinPacks = packs.ToArray();
	}

	/// <summary>
	/// Index of the smallest pack holding at least the given coins, or of the biggest when none does.
	/// </summary>
	public int GetSmallestPackCovering (int coinsNeeded)
	{
		for (int i = 0; i < coinPacks.Length; i++)
		{
			if (coinPacks[i].coins >= coinsNeeded)
			{
				return i;
			}
		}
		return coinPacks.Length - 1;
	}
}
