// Stand-in for Unity IAP 1.x (UnityEngine.Purchasing): a billing service whose catalogue (product id -> price) is
// Catalog.json beside this file (copied to Data/UnityPurchasing/), as a store console holds it; it answers every purchase unpaid and restores nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction }
	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public decimal localizedPrice { get; private set; }

		internal ProductMetadata(string priceString, string title, string description, decimal price)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
			localizedPrice = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; private set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
		{
			this.definition = definition;
			this.metadata = metadata;
			this.availableToPurchase = availableToPurchase;
		}
	}

	public class ProductCollection
	{
		public Product[] all { get; private set; }
		internal ProductCollection(Product[] all) { this.all = all; }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The module argument is ignored and a new empty builder is returned, whereas Unity's
		/// builder takes its store from the module given.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		private static readonly List<Action> pending = new List<Action>();
		private static bool approveNext;

		// The store lists every configured product; those missing from the catalogue are not available to purchase.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Dictionary<string, decimal> catalog = JsonSerializer.Deserialize<Dictionary<string, decimal>>(
				File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "UnityPurchasing", "Catalog.json")));
			Product[] products = builder.products.Select(d => makeProduct(d, catalog)).ToArray();
			pending.Add(() =>
			{
				if (!products.Any(p => p.availableToPurchase)) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				else { Store store = new Store(listener, products); listener.OnInitialized(store, store); }
			});
		}

		// Host-facing, once per frame: delivers the store answers queued since the last tick.
		public static void Tick()
		{
			Action[] due = pending.ToArray();
			pending.Clear();
			foreach (Action answer in due) answer();
		}

		// Test-facing: the next InitiatePurchase is paid (delivers ProcessPurchase instead of a decline).
		public static void ApproveNextPurchase()
		{
			approveNext = true;
		}

		// Host-facing: back to the start-up state, between in-process runs.
		public static void Reset()
		{
			pending.Clear();
			approveNext = false;
		}

		private static Product makeProduct(ProductDefinition definition, Dictionary<string, decimal> catalog)
		{
			decimal price;
			if (!catalog.TryGetValue(definition.id, out price)) return new Product(definition, new ProductMetadata("", "", "", 0), false);
			// The price string is always dollars with two decimals, the title is the product id
			// and the description is the type name, whereas Unity's metadata comes from the store
			// in the player's currency.
			string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
			return new Product(definition, new ProductMetadata(priceString, definition.id, definition.type.ToString(), price), true);
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener listener;
			private bool purchasing;

			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, Product[] products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public void InitiatePurchase(Product product)
			{
				if (purchasing) { pending.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
				if (product == null || !product.availableToPurchase || !products.all.Contains(product)) { pending.Add(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
				bool paid = approveNext;
				approveNext = false;
				purchasing = true;
				pending.Add(() =>
				{
					purchasing = false;
					if (paid)
					{
						Debug.Log("Purchase approved (test): " + product.definition.id);
						listener.ProcessPurchase(new PurchaseEventArgs(product));
					}
					else
					{
						Debug.Log("Purchase declined (unpaid): " + product.definition.id);
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				});
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				// Nothing was ever paid, so there is nothing to restore.
				pending.Add(() => { Debug.Log("Purchases restored: none"); callback(true); });
			}
		}
	}
}
