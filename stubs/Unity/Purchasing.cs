// Stand-in for UnityEngine.Purchasing (the app stores' billing): initializes with the products the
// code adds; a purchase answers unpaid (OnPurchaseFailed) unless a test's own call to PayNextPurchase
// made the next one pay. Apple's RestoreTransactions replays only what a test paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { UserCancelled }

	public interface IStoreListener
	{
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e);
		void OnPurchaseFailed (Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase (Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T> () where T : IStoreExtension;
	}

	public interface IStoreExtension { }
	public interface IStoreConfiguration { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions (Action<bool> callback);
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey (string key);
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product> ();

		public Product WithID (string id)
		{
			return all.FirstOrDefault (product => product.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance ()
		{
			return new StandardPurchasingModule ();
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection ();

		public static ConfigurationBuilder Instance (StandardPurchasingModule module)
		{
			return new ConfigurationBuilder ();
		}

		public T Configure<T> () where T : IStoreConfiguration
		{
			return (T)(object)new Store (null, null);
		}

		public ConfigurationBuilder AddProduct (string id, ProductType type)
		{
			products.all.Add (new Product { definition = new ProductDefinition { id = id, storeSpecificId = id }, availableToPurchase = true });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		internal static bool payNext;
		internal static readonly List<Product> paid = new List<Product> ();

		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store (listener, builder?.products);
			// Calls OnInitialized at once and never OnInitializeFailed, where Unity reports
			// initialization later, asynchronously.
			listener.OnInitialized (store, store);
		}

		// a test's own call: the next purchase is paid
		public static void PayNextPurchase ()
		{
			payNext = true;
		}

		internal static void Reset ()
		{
			payNext = false;
			paid.Clear ();
		}
	}

	class Store : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayConfiguration
	{
		readonly IStoreListener listener;

		public Store (IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; }

		public void InitiatePurchase (Product product)
		{
			if (!UnityPurchasing.payNext) {
				listener.OnPurchaseFailed (product, PurchaseFailureReason.UserCancelled);
				return;
			}
			UnityPurchasing.payNext = false;
			string order = "GPA." + Guid.NewGuid ().ToString ("N");
			string json = JsonSerializer.Serialize (new { orderId = order, productId = product.definition.storeSpecificId });
			// A Base64 SHA-256 hash of the JSON, not a store's RSA signature, so Google Play's
			// public key would not verify it.
			string signature = Convert.ToBase64String (SHA256.HashData (Encoding.UTF8.GetBytes (json)));
			string store = Application.platform == RuntimePlatform.Android ? "GooglePlay" : "AppleAppStore";
			string payload = JsonSerializer.Serialize (new { json, signature });
			Product bought = new Product {
				definition = product.definition,
				availableToPurchase = true,
				transactionID = order,
				receipt = JsonSerializer.Serialize (new { Store = store, TransactionID = order, Payload = payload })
			};
			UnityPurchasing.paid.Add (bought);
			// The returned result is ignored, so a Pending purchase is never delivered again,
			// unlike Unity, which keeps it until ConfirmPendingPurchase.
			listener.ProcessPurchase (new PurchaseEventArgs { purchasedProduct = bought });
		}

		public T GetExtension<T> () where T : IStoreExtension
		{
			return (T)(object)this;
		}

		/// <summary>
		/// Replays every paid product of any type and always reports success, while the App Store
		/// restores only non-consumables and subscriptions.
		/// </summary>
		public void RestoreTransactions (Action<bool> callback)
		{
			foreach (Product product in UnityPurchasing.paid.ToList ()) {
				listener.ProcessPurchase (new PurchaseEventArgs { purchasedProduct = product });
			}
			callback (true);
		}

		public void SetPublicKey (string key)
		{
		}
	}
}
