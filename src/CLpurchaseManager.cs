/*
 * Wraps Unity Purchasing to buy and restore the in-app products configured in the iaps array, and
 * applies each successful purchase to the saved game data. Start registers every enabled product,
 * and its optional sale variant, with the store, building each ID as productID_prefix plus a
 * suffix, lowercased for Google. The private StoreListener forwards store callbacks to the *_Unity
 * methods, which link store products to IAPinfo entries, update the progress flags and pass
 * completed purchases to onPurchaseSucceeded. Callers must wait for IsInitialised before
 * StartPurchase or StartRestorePurchases, then poll the progress flags and DidLastPurchaseSucceed
 * to learn the outcome.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

public class CLpurchaseManager : MonoBehaviour
{
	//
	// ===== TYPES =====
	//
	public enum e_billingProvider
	{
		Apple,
		Google,
		Amazon
	}
	
	public enum e_itemType
	{
		Coins,
		CoinDoubler,
		CoinTripler,
		DisableAds
	}

	/// <summary>
	/// Picks the path taken by Start, StartPurchase and restore; Apple and Google share the Unity
	/// Purchasing path.
	/// </summary>
	public e_billingProvider billingProvider;
	public string productID_prefix;
	public IAPinfo[] iaps;

	private StoreListener storeListener;

	private IStoreController unityController;
	private IExtensionProvider unityExtensions;


	/// <summary>
	/// purchaseInProgress and restoreInProgress are set when a request starts and cleared by the
	/// matching store callback. lastPurchaseFailureReason is written only on failure, so after a
	/// success it still holds the previous failure's reason.
	/// </summary>
	private bool initialised = false;
	private bool purchaseInProgress = false;
	private bool restoreInProgress = false;
	private bool lastPurchaseSucceeded = false;
	private PurchaseFailureReason lastPurchaseFailureReason;


	/// <summary>
	/// One purchasable entry set up in the inspector; product and product_sale stay null until
	/// OnInitialized_Unity finds an available store product with the matching ID.
	/// </summary>
	[Serializable]
	public class IAPinfo
	{
		public string editorName;
		public string productID_suffix;
		/// <summary>
		/// Its Length is read during registration, so it must not be null; an empty string means
		/// the entry has no sale variant.
		/// </summary>
		public string productID_suffix_sale;
		public ProductType type;
		public e_itemType itemType;
		/// <summary>
		/// For Coins, the amount of money credited per purchase.
		/// </summary>
		public int itemParam;
		public bool enabled;
		public CLproduct product;
		public CLproduct product_sale;
	}

	public bool IsInitialised()
	{
		return initialised;
	}

	public bool IsPurchaseInProgress()
	{
		return purchaseInProgress;
	}

	public bool IsRestoreInProgress()
	{
		return restoreInProgress;
	}

	public bool DidLastPurchaseSucceed()
	{
		return lastPurchaseSucceeded;
	}

	public PurchaseFailureReason GetLastPurchaseFailureReason()
	{
		return lastPurchaseFailureReason;
	}

	/// <summary>
	/// Returns the first entry of the given type whose regular product has been linked to a store
	/// product. Entries with only a sale product, or none yet, are skipped, so this returns null
	/// before initialisation completes.
	/// </summary>
	public IAPinfo GetIAPWithType(e_itemType type)
	{
		foreach (IAPinfo iap in iaps)
		{
			if (iap.product != null)
			{
				if (iap.product.unityProduct != null || iap.product.amazonProduct != null)
				{
					if (iap.itemType == type)
					{
						return iap;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Resets the flags and starts loading products; on the Unity path initialisation finishes
	/// later, through the StoreListener callbacks.
	/// </summary>
	void Start()
	{
		initialised = false;
		purchaseInProgress = false;
		restoreInProgress = false;
		
		switch (billingProvider)
		{
		case e_billingProvider.Apple:
		case e_billingProvider.Google:
			requestProductData_Unity();
			break;
		case e_billingProvider.Amazon:
			requestProductData_Amazon();
			break;
		}
	}

	private void requestProductData_Unity()
	{
		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
		
		foreach (IAPinfo iap in iaps)
		{
			if (iap.enabled)
			{
				// Google IDs are lowercased here, and OnInitialized_Unity must build them the same
				// way or no store product will match its entry. For example, a suffix of
				// "Coins100" registers as "coins100" after the prefix is added and lowercased.
				string actualProductID = productID_prefix + iap.productID_suffix;
				if (billingProvider == e_billingProvider.Google)
				{
					actualProductID = actualProductID.ToLower();
				}
				builder.AddProduct(actualProductID, iap.type);
				// The sale variant is registered with the same ProductType as the regular product.
				if (iap.productID_suffix_sale.Length > 0)
				{
					actualProductID = productID_prefix + iap.productID_suffix_sale;
					if (billingProvider == e_billingProvider.Google)
					{
						actualProductID = actualProductID.ToLower();
					}
					builder.AddProduct(actualProductID, iap.type);
				}
			}
		}
		
		// The listener keeps a back-reference so that store callbacks reach this instance.
		storeListener = new StoreListener();
		storeListener.parent = this;
		UnityPurchasing.Initialize(storeListener, builder);
	}

	/// <summary>
	/// Keeps the controller and extensions for later purchases and restores, then links each
	/// available product to the entry whose regular or sale ID equals its ID. A product that is not
	/// available leaves its entry's CLproduct null, which hides that entry from GetIAPWithType.
	/// </summary>
	public void OnInitialized_Unity(IStoreController controller, IExtensionProvider extensions)
	{
		unityController = controller;
		unityExtensions = extensions;

		foreach (Product thisProduct in unityController.products.all)
		{
			Debug.Log("Got IAP: title '" + thisProduct.metadata.localizedTitle + "' desc '" + thisProduct.metadata.localizedDescription + "' price '" + thisProduct.metadata.localizedPriceString + "'");
			if (thisProduct.availableToPurchase)
			{
				//check which of our IAPs this matches
				for (int i = 0; i < iaps.Length; i++)
				{
					// Every entry is checked, including disabled ones. The regular ID is tested
					// first, and the sale ID only when the regular one does not match.
					IAPinfo iap = iaps[i];
					string actualProductID = productID_prefix + iap.productID_suffix;
					if (billingProvider == e_billingProvider.Google)
					{
						actualProductID = actualProductID.ToLower();
					}
					if (thisProduct.definition.id.Equals(actualProductID))
					{
						iap.product = new CLproduct();
						iap.product.unityProduct = thisProduct;
					}
					else
					{
						actualProductID = productID_prefix + iap.productID_suffix_sale;
						if (billingProvider == e_billingProvider.Google)
						{
							actualProductID = actualProductID.ToLower();
						}
						if (thisProduct.definition.id.Equals(actualProductID))
						{
							iap.product_sale = new CLproduct();
							iap.product_sale.unityProduct = thisProduct;
						}
					}
				}
			}
			else
			{
				Debug.Log("Ignoring (not available to purchase)");
			}
		}

		// Set only after all products are linked, so callers that wait on IsInitialised never see
		// entries that are only partly filled in.
		initialised = true;
	}

	/// <summary>
	/// initialised stays false, so StartPurchase and StartRestorePurchases only log a warning from
	/// then on.
	/// </summary>
	public void OnInitializeFailed_Unity(InitializationFailureReason error)
	{
		Debug.Log("CLpurchaseManager: OnInitializeFailed (" + error + ")");

		initialised = false;
	}

	private void requestProductData_Amazon()
	{
		
	}

	/// <summary>
	/// Before initialisation this only warns. On the Unity path, purchaseInProgress stays true
	/// until ProcessPurchase_Unity or OnPurchaseFailed_Unity runs.
	/// </summary>
	public void StartPurchase(CLproduct p)
	{
		if (IsInitialised() == false)
		{
			Debug.LogWarning("StartPurchase: not initialised");
			return;
		}
		
		switch (billingProvider)
		{
		case e_billingProvider.Apple:
		case e_billingProvider.Google:
			startPurchase_Unity(p);
			break;
		case e_billingProvider.Amazon:
			startPurchase_Amazon(p);
			break;
		}
	}
	
	private void startPurchase_Unity(CLproduct p)
	{
		purchaseInProgress = true;
		// p.unityProduct must be set, so p has to come from an entry linked during initialisation.
		unityController.InitiatePurchase(p.unityProduct);
	}
	
	/// <summary>
	/// Finds the entry whose regular or sale Product is the purchased one, comparing by reference,
	/// and applies the reward. Returning Complete lets the store finish the transaction. If nothing
	/// matches it returns Pending, though lastPurchaseSucceeded has already been set to true.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase_Unity(PurchaseEventArgs e)
	{
		purchaseInProgress = false;
		lastPurchaseSucceeded = true;
		
		for (int i = 0; i < iaps.Length; i++)
		{
			IAPinfo iap = iaps[i];
			if (iap.product != null && iap.product.unityProduct == e.purchasedProduct)
			{
				onPurchaseSucceeded(iap, false);
				return PurchaseProcessingResult.Complete;
			}
			else if (iap.product_sale != null && iap.product_sale.unityProduct == e.purchasedProduct)
			{
				onPurchaseSucceeded(iap, true);
				return PurchaseProcessingResult.Complete;
			}
		}
		
		return PurchaseProcessingResult.Pending;
	}

	/// <summary>
	/// Clears the in-progress flag and keeps the reason for GetLastPurchaseFailureReason.
	/// </summary>
	public void OnPurchaseFailed_Unity(Product unityProduct, PurchaseFailureReason purchaseFailureReason)
	{
		Debug.Log("CLpurchaseManager: OnPurchaseFailed_Unity (" + purchaseFailureReason + ")");

		purchaseInProgress = false;
		lastPurchaseSucceeded = false;
		lastPurchaseFailureReason = purchaseFailureReason;
	}

	private void startPurchase_Amazon(CLproduct p)
	{
		
	}

	/// <summary>
	/// Applies the reward, saves at once, then reports to analytics. The first three RecordPurchase
	/// arguments flag doubler, tripler and ad removal. The next two place itemParam according to
	/// the sale flag: a 500-coin sale purchase sends 500,0 and a regular one sends 0,500. The rest
	/// are running totals read from save data after the update.
	/// </summary>
	private void onPurchaseSucceeded(IAPinfo iapInfo, bool sale)
	{
		Debug.Log ("Purchased iap: " + iapInfo.editorName + " (sale=" + sale + ")");

		CLsaveData sd = CLsaveData.GetInstance();
		
		switch (iapInfo.itemType)
		{
		case e_itemType.CoinDoubler:
			sd.SetCoinDoublerOwned(true);
			sd.Save();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordPurchase(
				1,0,0, 0,0, sd.totalMoneyAddedSale,sd.totalMoneyAddedFP,sd.totalMoneyAddedSale+sd.totalMoneyAddedFP,sd.totalMoneyAddedFree);
			break;
		case e_itemType.CoinTripler:
			sd.SetCoinTriplerOwned(true);
			sd.Save();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordPurchase(
				0,1,0, 0,0, sd.totalMoneyAddedSale,sd.totalMoneyAddedFP,sd.totalMoneyAddedSale+sd.totalMoneyAddedFP,sd.totalMoneyAddedFree);
			break;
		case e_itemType.Coins:
			sd.AddMoney(iapInfo.itemParam, false, sale);//don't add if doubling
			sd.Save();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordPurchase(
				0,0,0, sale?iapInfo.itemParam:0,sale?0:iapInfo.itemParam, sd.totalMoneyAddedSale,sd.totalMoneyAddedFP,sd.totalMoneyAddedSale+sd.totalMoneyAddedFP,sd.totalMoneyAddedFree);
			break;
		case e_itemType.DisableAds:
			sd.SetDisableAdsOwned(true);
			// Owning ad removal also turns ads off immediately.
			sd.SetAdsEnabled(false);
			sd.Save();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordPurchase(
				0,0,1, 0,0, sd.totalMoneyAddedSale,sd.totalMoneyAddedFP,sd.totalMoneyAddedSale+sd.totalMoneyAddedFP,sd.totalMoneyAddedFree);
			break;
		}
	}

	/// <summary>
	/// Google returns false, so StartRestorePurchases only logs a warning there.
	/// </summary>
	public bool IsRestorePurchasesSupported()
	{
		switch (billingProvider)
		{
		case e_billingProvider.Apple:
		case e_billingProvider.Amazon:
			return true;
		}
		
		return false;
	}
	
	/**
	 * Begins restoring previous IAP purchases.
	 * <p>
	 * Call {@link #IsRestoreInProgress} during update to determine the current status.
	 * <p>
	 * If restoring purchases is not supported on the current platform, this method will have no effect and {@link #IsRestorePurchasesSupported} will return <code>false</code>.
	 */
	public void StartRestorePurchases()
	{
		if (IsInitialised() == false)
		{
			Debug.LogWarning("StartRestorePurchases: not initialised");
			return;
		}
		
		if(IsRestorePurchasesSupported())
		{
			Debug.Log("StartRestorePurchases");

			// A request made while a restore is already running is ignored, so restoreInProgress
			// stays set until the first request's callback clears it.
			if(restoreInProgress == false)
			{
				restoreInProgress = true;
				
				switch (billingProvider)
				{
				case e_billingProvider.Apple:
					startRestorePurchases_Apple();
					break;
				case e_billingProvider.Amazon:
					startRestorePurchases_Amazon(true);
					break;
				}
				
			}
			else
			{
				Debug.Log("StartRestorePurchases: restore already in progress");
			}
		}
		else
		{
			Debug.LogWarning("StartRestorePurchases: restore not supported on this platform (" + Application.platform + ")");
		}
	}
	
	/// <summary>
	/// The callback clears restoreInProgress whether or not the restore succeeded, so polling
	/// callers can see that it finished but not how.
	/// </summary>
	private void startRestorePurchases_Apple()
	{
		unityExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) =>
		                                                                     {
			if(result)
			{
				Debug.Log("startRestorePurchases_Apple: success");
				restoreInProgress = false;
			}
			else
			{
				// Restore purchase failed.
				Debug.Log("startRestorePurchases_Apple: fail");
				restoreInProgress = false;
			}
		}
		); 
	}
	
	private void startRestorePurchases_Amazon(bool reset)
	{}

	//
	// IStoreListener inner class
	//
	private class StoreListener:IStoreListener
	{
		public CLpurchaseManager parent;

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			parent.OnInitialized_Unity(controller, extensions);
		}
		
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			parent.OnInitializeFailed_Unity(error);
		}
		
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			return parent.ProcessPurchase_Unity(e);
		}
		
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			parent.OnPurchaseFailed_Unity(i,p);
		}
	}

	/// <summary>
	/// Holds either a Unity Product or an AmazonProduct. Each getter tries unityProduct first, then
	/// amazonProduct, and falls back to a fixed value when neither is set.
	/// </summary>
	public class CLproduct
	{
		public AmazonProduct amazonProduct;
		public Product unityProduct;
		
		public string GetLocalizedTitle()
		{
			if (unityProduct != null)
			{
				return unityProduct.metadata.localizedTitle;
			}
			
			if (amazonProduct != null)
			{
				return "lt";
			}
			
			return "?";
		}
		
		public decimal GetLocalizedPrice()
		{
			if (unityProduct != null)
			{
				return unityProduct.metadata.localizedPrice;
			}
			
			if (amazonProduct != null)
			{
				return 1.5m;
			}
			
			return 999.99m;
		}
		
		public string GetLocalizedPriceString()
		{
			if (unityProduct != null)
			{
				return unityProduct.metadata.localizedPriceString;
			}
			
			if (amazonProduct != null)
			{
				return amazonProduct.price;
			}
			
			return "X999.99";
		}
	}

	
	/// <summary>
	/// Plain data holder; of its fields, only price is read by CLproduct.
	/// </summary>
	public class AmazonProduct
	{
		public string sku;
		public string productType;
		public string price;
		public string title;
		public string description;
		public string smallIconUrl;
	}
}
