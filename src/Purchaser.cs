using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
public class Purchaser : MonoBehaviour, IStoreListener
{
	//----------------------------------------------------------------------------------
	#region VARIABLES
	public static Purchaser inst;
	/// <summary>
	/// Static and shared by every Purchaser; both stay null until OnInitialized, and IsInitialized
	/// needs both.
	/// </summary>
	private static UnityEngine.Purchasing.IStoreController m_StoreController;          // The Unity Purchasing system.
	private static UnityEngine.Purchasing.IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
	
	public static bool isVerified = false;

	//Static Store Items
	//A constant string in codee that used to be a fixed SKU for iTunes and Amazon
	//  it is now an internal identifier for code when they are resolved to specific store IDs
	//	on all platforms and for both Subscriptions and regular IAP.

	public const string VIPPass = "vippass";

	//These are for real
	public const string VIPPass_iOS = "com.TallaTo.OceansOdyssey.vippass";
	public const string VIPPass_GooglePlay = "vip_pass";

	public bool purchaseInProgress;
	private float lastPurchaseTime;
	private bool isRestoringPurchase;
		

	#endregion

	#region MONO
	
	Dictionary<string,string> iapPrices = new Dictionary<string, string>();
	public static int LARGE_PACK_VALUE = 1000;
	public static int MEDIUM_PACK_VALUE = 300;
	public static int SMALL_PACK_VALUE = 100;

	// Use this for initialization
	void Awake ()
	{
		if (inst == null)
		{
			inst = this;
		}
		else
		{
			return;
		}
		
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}
	
	Action<IAPResults, string> purchaseCallback;
	#endregion

	//----------------------------------------------------------------------------------
	#region PUBLIC
	// =========================================

	public void InitializePurchasing() 
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		// Each product gets a store-independent id plus its App Store and Google Play ids. Only
		// characters bought with money are registered, plus the VIP pass; counter counts
		// characters only.
		var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());

		//Load in things that can be bought:
		CharacterAsset[] characters = CharacterManager.Get_AllCharacters;
		int counter = 0;
		foreach (CharacterAsset character in characters) {
			if (character.howToPurchase == CharacterAsset.PurchaseType.Money) {
				// NonConsumable products keep their receipt, which HasReciept reads to restore
				// ownership in VerifyIAP.
				builder.AddProduct (character.storePurchaseID, UnityEngine.Purchasing.ProductType.NonConsumable, new UnityEngine.Purchasing.IDs{{character.storePurchaseID_iOS, AppleAppStore.Name}, {character.storePurchaseID_Google, GooglePlay.Name}});
				counter++;
			}
		}
		builder.AddProduct (VIPPass, UnityEngine.Purchasing.ProductType.NonConsumable, new UnityEngine.Purchasing.IDs{{VIPPass_iOS, AppleAppStore.Name}, {VIPPass_GooglePlay, GooglePlay.Name}});

		Debug.Log ("Billing System: Added " + counter + " characters to purchase list!");
		Debug.LogWarning ("Billing System: Initialising...");

		UnityPurchasing.Initialize (this, builder);
	}
	
	
	public bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Only RemoveAds has a code; every other item gives null, which GetPriceString treats as no
	/// price.
	/// </summary>
	private string GetItemCode(IAPItem item){
		switch(item){
		case IAPItem.RemoveAds:
			return VIPPass;
		default:
			break;
		}
		return null;
	}
	
	private IAPItem GetIAPItem(string code){
		if(code == VIPPass)
			return IAPItem.RemoveAds;
		return IAPItem.None;
	}

	/// <summary>
	/// Starts at most one purchase. The call returns without invoking onFinished when a purchase is
	/// in progress, within one second of lastPurchaseTime, before initialization, or when the
	/// product is missing or not for sale. lastPurchaseTime is written only by OnPurchaseFailed, so
	/// the one-second gap is measured from the last failure.
	/// </summary>
	public void BuyProduct(string productId, Action<IAPResults, string> onFinished)
	{
		if (purchaseInProgress) {
			Debug.LogWarning ("Purchase already in progress, suppressing...");
			return;
		} else if (Time.time - lastPurchaseTime < 1f) {
			//this is required otherwise double purchase occurs by accident because one purchase ends the second begins before the purchase window closes and then we wind up with TWO concurrent purchase windows unintentionally!
			Debug.LogWarning ("Suppressed purchase because it's time was too close to the end of the last transaction. Wait a second!");
			return;
		}
		
		try
		{
			// If the stores throw an unexpected exception, use try..catch to protect my logic here.
			if (IsInitialized ()) {
				// Look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				UnityEngine.Purchasing.Product p = m_StoreController.products.WithID(productId);
				
				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (p != null && p.availableToPurchase) {
					// Both are set before InitiatePurchase because the answer arrives
					// asynchronously in ProcessPurchase or OnPurchaseFailed, which clear
					// purchaseInProgress.
					purchaseInProgress = true;
					purchaseCallback = onFinished;
					Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", p.definition.id));
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
					// asynchronously.
					m_StoreController.InitiatePurchase (p);
				} else {
					Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				// ... report the product look-up failure situation  
				Debug.Log ("BuyProductID FAIL. Not initialized.");
			}
		}
		catch (Exception e)
		{
			// ... report the unexpected exception
			Debug.Log ("BuyProductID: FAIL. Exception during purchase. " + e);
		}
		
		
		
	}

	//------------------------------------------------------------------------------
	public Product GetProduct(string id)
	{
		try
		{
			// If the stores throw an unexpected exception, use try..catch to protect my logic here.
			if (IsInitialized ()) {
				// Look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				UnityEngine.Purchasing.Product p = m_StoreController.products.WithID(id);
				return p;
			} else {
				// ... report the product look-up failure situation  
				Debug.Log ("GetProduct FAIL. Not initialized.");
			}
		}
		catch (Exception e)
		{
			// ... report the unexpected exception
			Debug.Log ("BuyProductID: FAIL. Exception during purchase. " + e);
		}
		
		return null;
	}
	//----------------------------------------------------------------------------------
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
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
			isRestoringPurchase = true;
			// isRestoringPurchase is set just before this and cleared by the next ProcessPurchase.
			// Other platforms log and return without restoring.
			IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
			// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
			apple.RestoreTransactions((result) =>
			                            {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			// We are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	//----------------------------------------------------------------------------------
	public string GetPriceString(IAPItem item)
	{
		string itemCode = GetItemCode(item);
		if(itemCode != null && iapPrices.ContainsKey(itemCode) && !string.IsNullOrEmpty(iapPrices[itemCode]))
		{
			return iapPrices[itemCode];
		}
		else
		{
			return "N/A!";
		}
	}

	public string GetPriceString_ProductID(string productId)
	{
		if(iapPrices.ContainsKey(productId) && !string.IsNullOrEmpty(iapPrices[productId]))
		{
			return iapPrices[productId];
		}
		else
		{
			return "N/A!";
		}
	}
	
	//----------------------------------------------------------------------------------
	public IAPAvailableState IsIAPAvailable(IAPItem item)
	{
		
		// Checking availability can change save data: a receipt found while vipPass is false sets
		// it and marks the save dirty.
		if(item == IAPItem.RemoveAds)
		{
			if(SaveData.Instance.vipPass)
			{
				return IAPAvailableState.AlreadyOwned;
			}
			else
			{
				if(HasReciept(item))
				{
					SaveData.Instance.vipPass = true;
					SaveData.Instance.SetDirty();
					return IAPAvailableState.AlreadyOwned;
				}
			}
		}

		// "N/A!" is what GetPriceString returns when there is no price, and this comparison
		// depends on that exact text. A price is missing before OnInitialized or when the store
		// returned none for the product.
		if(GetPriceString(item) == "N/A!")
		{
			return IAPAvailableState.IAPSystemReportedUnavailable;
		}
		
		return IAPAvailableState.Available;
	}
	
	//----------------------------------------------------------------------------------
	public bool HasPurchasedIAP(IAPItem item)
	{
		if(item == IAPItem.RemoveAds)
		{
			return (SaveData.Instance.vipPass);
		}
		return false;
	}
	
	//----------------------------------------------------------------------------------
	public void VerifyIAP()
	{
		// Only grants from receipts and never revokes. Before initialization GetProduct returns
		// null, so nothing is granted, yet isVerified is still set to true.
		bool adjusted = false;
		if(HasReciept(IAPItem.RemoveAds))
		{
			if(!SaveData.Instance.vipPass)
			{
				SaveData.Instance.vipPass = true;
				adjusted = true;
			}
		}

		CharacterAsset[] characters = CharacterManager.Get_AllCharacters;
		foreach (CharacterAsset character in characters) 
		{
			if (HasReciept (character.storePurchaseID)) 
			{
				if(!CharacterManager.IsUnlocked(character))
				{
					CharacterManager.UnlockCharacter(character, false);
					adjusted = true;
				}

			}
		}

		if(adjusted)
		{
			Debug.Log ("IAP Verified & Adjusted!");
			SaveData.Instance.SetDirty();
		}
		else
		{
			Debug.Log("IAP Verified...");
		}
		isVerified = true;
	}
	//------------------------------------------------------------------------------
	public bool HasReciept(IAPItem item)
	{
		Product p = inst.GetProduct(GetItemCode(item));
		if(p != null && p.hasReceipt)
		  return true;
		return false;
	}
	//------------------------------------------------------------------------------
	public bool HasReciept(string id)
	{
		Product p = inst.GetProduct(id);
		if(p != null && p.hasReceipt)
		  return true;
		return false;
	}
	#endregion
	#region StoreListener implementation
	//----------------------------------------------------------------------------------
	public void OnInitialized (UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
	{
		Debug.Log ("Billing System: Initialised!");
		
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		// Prices are rebuilt on each initialization, keyed by the store-independent product id,
		// the key GetItemCode and GetPriceString_ProductID look up.
		iapPrices.Clear ();
					
		for (int i=0; i<m_StoreController.products.all.Length; i++) {
			iapPrices.Add (m_StoreController.products.all [i].definition.id, m_StoreController.products.all [i].metadata.localizedPriceString);
		}
		//Check IAP's have been reflect'd to savedata
		if(SaveData.Instance != null)
		{
			// Runs only when save data exists; otherwise isVerified is left as it was.
			Debug.Log ("Billing System: Found savedata - Verifying...");
			VerifyIAP ();
		}
	}
	
	//----------------------------------------------------------------------------------
	public void OnInitializeFailed (UnityEngine.Purchasing.InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	//----------------------------------------------------------------------------------	
	public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase (UnityEngine.Purchasing.PurchaseEventArgs args)
	{

		bool validPurchase = true; // Presume valid for platforms with no R.V.
		// A product counts as recognised only if its general id is among the products registered
		// at initialization.
		bool validProduct = false;
		//------------------------------------------------
		//ALL PURCHASES
		foreach (UnityEngine.Purchasing.Product definition in m_StoreController.products.all) 
		{
			Debug.Log (definition.definition.storeSpecificId + " " + args.purchasedProduct.definition.storeSpecificId + " " + (definition.definition.id == args.purchasedProduct.definition.id));
			if (definition.definition.id == args.purchasedProduct.definition.id) 
			{
				validProduct = true;
				break;
			}
		}

		//------------------------------------------------
		//VIP PASS
		if (String.Equals (args.purchasedProduct.definition.id, VIPPass, StringComparison.Ordinal)) {
			// No V.R. - Expect a response from the platform
			Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
		}
		//------------------------------------------------
		//ALL OTHER PURCHASES
		else if (validProduct) {
			CharacterAsset[] characters = CharacterManager.Get_AllCharacters;
			foreach (CharacterAsset c in characters) {
				// Characters are matched on storePurchaseID_Google against the store-specific id;
				// the first match wins.
				if (c.storePurchaseID_Google == args.purchasedProduct.definition.storeSpecificId) {
					c.Unlock(CharacterAsset.PurchaseCurrency.Money);
					Debug.Log ("~~~ Unlock character " + args.purchasedProduct.definition.id);
					break;
				}
			}
		}
		//------------------------------------------------
		//UNRECOGNISED
		else {
			Debug.Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			validPurchase = false;
		}

		
		purchaseInProgress = false;
		// hasBoughtCharacter is set for every recognised purchase, the VIP pass included; in this
		// class vipPass itself is set only from receipts in IsIAPAvailable and VerifyIAP.
		if(validPurchase)
		{
			SaveData.Instance.hasBoughtCharacter = true;
			SaveData.Instance.SetDirty();
		}
		
		if (isRestoringPurchase)//Auto validate in restore mode. no popup
		{
			isRestoringPurchase = false;
		}

		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		
		if(purchaseCallback!=null)
		{
			bool hasReceipt = !String.IsNullOrEmpty(args.purchasedProduct.receipt);
		    // The callback receives SUCCESS on every path through this method.
		    purchaseCallback(IAPResults.SUCCESS, args.purchasedProduct.definition.id);
		}

		// Complete tells Unity IAP the purchase is finished, so it is not delivered again on a
		// later launch.
		return PurchaseProcessingResult.Complete;
	}
	
	//----------------------------------------------------------------------------------  	
	public void OnPurchaseFailed (UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		Debug.Log (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	
		if(purchaseCallback!=null)
		{
			// UserCancelled, PurchasingUnavailable and ProductUnavailable map to their own
			// results; any other reason reports FAILED.
			if(failureReason == PurchaseFailureReason.UserCancelled)	//Cancelled
			{
				purchaseCallback(IAPResults.CANCELLED, product.definition.id);
			}
			else if(failureReason == PurchaseFailureReason.PurchasingUnavailable)	//Blocked
			{
				purchaseCallback(IAPResults.BLOCKED, product.definition.id);
			}
			else if(failureReason == PurchaseFailureReason.ProductUnavailable)	//Unavailable
			{
				purchaseCallback(IAPResults.UNAVAILABLE, product.definition.id);
			}
			else	//Failed
			{
				purchaseCallback(IAPResults.FAILED, product.definition.id);
			}
		}
		
		// Cleared afterwards so a new purchase can start; the recorded time feeds the one-second
		// gap in BuyProduct.
		purchaseCallback = null;
		purchaseInProgress = false;
		lastPurchaseTime = Time.time;
	}
	
	#endregion
}
