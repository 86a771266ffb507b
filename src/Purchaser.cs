using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Static so the store connection outlives this object and scene reloads; a new instance then
	/// skips initialization.
	/// </summary>
	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;
	public UILabel moneyLabel;

	// Product identifiers for all products capable of being purchased.
	// Use these handles in the code to reference which product to purchase.
	public static string coin_package_50000 = "com.dalnevik.adrenaline.coin50000";

	public static string coin_package_150000 = "com.dalnevik.adrenaline.coin150000";

	public static string coin_package_400000 = "com.dalnevik.adrenaline.coin400000";

	public static string coin_package_600000 = "com.dalnevik.adrenaline.coin600000";

	public static string coin_package_800000 = "com.dalnevik.adrenaline.coin800000";

	public static string coin_package_1000000 = "com.dalnevik.adrenaline.coin1000000";

	public static string coin_package_1500000 = "com.dalnevik.adrenaline.coin1500000";

	/// <summary>
	/// Each id in this list needs a matching AddProduct call and a branch in ProcessPurchase that
	/// grants its coins.
	/// </summary>
	public static string coin_package_2500000 = "com.dalnevik.adrenaline.coin2500000";

	void Start()
	{
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
	}

	/// <summary>
	/// Calling again after success does nothing; after a failure it builds and submits the
	/// configuration anew.
	/// </summary>
	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}
		
		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		builder.AddProduct(coin_package_50000, ProductType.Consumable);
		builder.AddProduct(coin_package_150000, ProductType.Consumable);
		builder.AddProduct(coin_package_400000, ProductType.Consumable);
		builder.AddProduct(coin_package_600000, ProductType.Consumable);
		builder.AddProduct(coin_package_800000, ProductType.Consumable);
		builder.AddProduct(coin_package_1000000, ProductType.Consumable);
		builder.AddProduct(coin_package_1500000, ProductType.Consumable);
		builder.AddProduct(coin_package_2500000, ProductType.Consumable);
		// Results arrive asynchronously in OnInitialized or OnInitializeFailed; until
		// OnInitialized runs, purchases are refused with a log message.
		UnityPurchasing.Initialize(this, builder);

	}

	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Expects one of the coin_package ids; an unknown id is only logged as not found.
	/// </summary>
	public void BuyConsumable(string id)
	{
		// Buy the consumable product using its identifier.
		BuyProductID(id);
	}

	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			print ("products: " + m_StoreController.products.all);
			// WithID returns null for an id not added in InitializePurchasing.
			UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log (string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			// ... report the fact Purchasing has not succeeded initializing yet.
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring.
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
			Debug.Log("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		// Otherwise ...
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	
	
	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");
		
		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;
	}
	
	
	/// <summary>
	/// The store references stay null, so IsInitialized stays false and purchase and restore calls
	/// only log.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}
	

	/// <summary>
	/// Returning Complete tells the store the purchase is finished, so it is not delivered again on
	/// the next launch. This happens for every id, including one that matches no branch and grants
	/// nothing.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) 
	{
		// A consumable product has been purchased by this user.
		if (String.Equals(args.purchasedProduct.definition.id, coin_package_50000, StringComparison.Ordinal))
		{   
			// GetInt yields 0 when no balance is stored yet, so the first purchase starts from
			// zero. moneyLabel must be assigned, or this throws before Complete is returned.
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 50000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_150000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 150000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_400000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 400000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_600000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 600000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_800000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 800000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_1000000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 1000000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_1500000, StringComparison.Ordinal))
		{
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 1500000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, coin_package_2500000, StringComparison.Ordinal)) {
			// Each branch adds the amount named in its id, and the sum is stored as an int.
			PlayerPrefs.SetInt(Constants.PLAYER_MONEY, PlayerPrefs.GetInt(Constants.PLAYER_MONEY) + 2500000);
			moneyLabel.text = "$" + PlayerPrefs.GetInt(Constants.PLAYER_MONEY);
		}
	
		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch.
		return PurchaseProcessingResult.Complete;
	}
	
	
	/// <summary>
	/// Only logs; no coins are granted and the balance is untouched.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", 
			                        product.definition.storeSpecificId, failureReason));
	}
}
