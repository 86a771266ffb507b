// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that initialises with the
// products it is given and answers every purchase unpaid (PaymentDeclined). It never reports a
// purchase; no store is reached. Written for this project.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public string id { get; }
		public string storeSpecificId { get { return id; } }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public bool availableToPurchase { get { return true; } }
		public Product(string id, ProductType type) { definition = new ProductDefinition(id, type); }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, new ProductCollection(builder.products.ToArray()));
			// Calls OnInitialized at once, inside Initialize, with the one Store object as both
			// controller and extension provider; Unity IAP calls it later, after the store has
			// answered.
			listener.OnInitialized(store, store);
		}

		/// <summary>The billing stand-in: it holds the products and declines every payment.</summary>
		private class Store : IStoreController, IExtensionProvider
		{
			private readonly IStoreListener m_listener;
			public ProductCollection products { get; }

			public Store(IStoreListener listener, ProductCollection products)
			{
				m_listener = listener;
				this.products = products;
			}

			/// <summary>
			/// The listener hears of the failure before InitiatePurchase returns; in Unity IAP the
			/// store's purchase flow runs first and the result comes later.
			/// </summary>
			public void InitiatePurchase(Product product) { m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }

			/// <summary>No store extensions exist here.</summary>
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		}
	}
}
