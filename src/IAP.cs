/*
 * Static wrapper that unlocks player rosters through Google Play in-app billing via GoogleIAB.
 * InitIAP subscribes to the billing events and starts billing. A billing-supported event triggers
 * an inventory query, and a successful query fills the owned-product list and the catalogue, then
 * raises InitializeIAP. PurchaseIAP records the product being bought. On success the product is
 * either consumed first or granted directly, and GrantPurchase saves the unlock, updates the UI
 * and plays a sound. The reinit, restore and current-purchase fields carry state between these
 * asynchronous callbacks and drive IAPActive.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class IAP {

	public static Action InitializeIAP;

	public static string[] expectedSKUs = new string[]
	{
		"com.welderix.roborotor.roster1"
	};
	
	public static string[] consumableSKUs = new string[]
	{
	};
	
	/// <summary>
	/// Linear search using string.Equals. consumableSKUs is empty, so every product is treated as
	/// permanent and none is consumed.
	/// </summary>
	public static bool IsConsumable(string s)
	{
		for(int i = 0; i < consumableSKUs.Length; i++)
		{
			if(s.Equals(consumableSKUs[i])) return true;
		}
		return false;
	}

	/// <summary>
	/// Store entry built from the product info returned by the query. Tier is the product's 1-based
	/// position in the query result, and CallToAction receives the price string.
	/// </summary>
	public class Data
	{
		public string Title;
		public string Description;
		public string CallToAction;
		public string SaleText;
		public string ProductID;
		public int Tier;
		public int Roster;

		public Data(
			string title,
			string description,
			string callToAction,
			string productID,
			int tier,
			int roster,
			string saleText = null)
		{
			Title = title;
			Description = description;
			CallToAction = callToAction;
			SaleText = saleText;
			ProductID = productID;
			Tier = tier;
			Roster = roster;
		}
	}

	static bool _bIAPReinit = false;
	static bool _bIAPRestore = false;

	static bool _bIAPAvailable = false;
	/// <summary>
	/// True only when billing is supported and an inventory query has produced the catalogue.
	/// </summary>
	public static bool IAPAvailable { 
		get {
			return _bIAPAvailable && _currentIAPData != null;
		}
	}

	/// <summary>
	/// True while a purchase, reinit or restore is still waiting on a callback.
	/// </summary>
	public static bool IAPActive {
		get {
			return !string.IsNullOrEmpty(currentPurchaseID) || 
				_bIAPReinit || _bIAPRestore;
		}
	}

	/// <summary>
	/// Maps each product id from the last successful inventory query to its Data; null until the
	/// first success.
	/// </summary>
	static Dictionary<string,Data> _currentIAPData = null;
	/// <summary>
	/// Ids of owned non-consumable products from the last query; RestoreIAP grants from this list.
	/// </summary>
	static List<string> _purchasedIAPData = null;

	static string currentPurchaseID = null;

	/// <summary>
	/// The listed id and any other id both return roster 0.
	/// </summary>
	public static int GetRosterIndex(string id)
	{
		switch(id)
		{
		case "com.welderix.roborotor.roster1":
			return 0;
		default:
			return 0;
		}
	}

	public static Data GetIAPDataForID(string productID)
	{
		if(_currentIAPData != null && _currentIAPData.ContainsKey(productID))
		{
			return _currentIAPData[productID];
		}
		return null;
	}
	
	static Dictionary<string,int> bu;
	
	public static void InitIAP()
	{
		Debug.Log("Calling InitIAP()...");
		
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.queryInventorySucceededEvent += OnSuccess_QueryIAP;
		GoogleIABManager.queryInventoryFailedEvent += OnFailure_QueryIAP;
		GoogleIABManager.purchaseFailedEvent += OnFailure_PurchaseIAP;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnAwaitingVerification_PurchaseIAP;
		GoogleIABManager.purchaseSucceededEvent += OnSuccess_PurchaseIAP;
		GoogleIABManager.consumePurchaseFailedEvent += OnFailure_ConsumePurchase;
		GoogleIABManager.consumePurchaseSucceededEvent += OnSuccess_ConsumePurchase;
		
		GoogleIAB.enableLogging(Debug.isDebugBuild);
		GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
	}

	/// <summary>
	/// The flag is set before init so that a successful query hides the connecting UI and a failed
	/// one shows an error popup.
	/// </summary>
	public static void ReinitIAP()
	{
		_bIAPReinit = true;
		UIManager.Instance.ShowConnecting("ConnectPurchase");
		GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
	}
	
	public static void ShutdownIAP()
	{
		GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
		GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
		GoogleIABManager.queryInventorySucceededEvent -= OnSuccess_QueryIAP;
		GoogleIABManager.queryInventoryFailedEvent -= OnFailure_QueryIAP;
		GoogleIABManager.purchaseFailedEvent -= OnFailure_PurchaseIAP;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnAwaitingVerification_PurchaseIAP;
		GoogleIABManager.purchaseSucceededEvent -= OnSuccess_PurchaseIAP;
		GoogleIABManager.consumePurchaseFailedEvent -= OnFailure_ConsumePurchase;
		GoogleIABManager.consumePurchaseSucceededEvent -= OnSuccess_ConsumePurchase;

		_bIAPAvailable = false;
	}
	
	/// <summary>
	/// Needs a successful inventory query first, because _currentIAPData is created there.
	/// currentPurchaseID marks the pending product until a grant or a failure clears it.
	/// </summary>
	public static void PurchaseIAP(string productID)
	{
		if(_currentIAPData.ContainsKey(productID))
		{
			UIManager.Instance.ShowConnecting("ConnectPurchase");
			currentPurchaseID = productID;
			GoogleIAB.purchaseProduct(productID);
		}
		else
		{
			Debug.LogError("Product not available to purchase: "+productID);
			UIManager.Instance.ShowPopup("PopupErrorTitle","PopupErrorStore");
			return;
		}
	}

	/// <summary>
	/// When the store is not ready, _bIAPRestore stays set through ReinitIAP. The next successful
	/// query then calls RestoreIAP again and grants the owned items at that point.
	/// </summary>
	public static void RestoreIAP()
	{
		_bIAPRestore = true;
		if(IAPAvailable)
		{
			if(_purchasedIAPData.Count > 0)
			{
				for(int i = 0; i < _purchasedIAPData.Count; i++)
				{
					GrantPurchase(_purchasedIAPData[i]);
				}
			}
			else
			{
				_bIAPRestore = false;
				UIManager.Instance.ShowPopup("PopupErrorTitle","PopupRestoreEmpty");
			}
		}
		else
		{
			ReinitIAP();
		}
	}
	
	/// <summary>
	/// Shared by purchases, consumption and restores; _bIAPRestore decides which log line and popup
	/// appear. The purchase popup key adds one to the roster, so roster 0 shows
	/// PopupPurchaseComplete1. The pending purchase and the restore flag are both cleared at the
	/// end.
	/// </summary>
	static void GrantPurchase(string productId)
	{
		if(_bIAPRestore)
		{
			Debug.Log("Restoring item: "+productId);
		}
		else
		{
			Debug.Log("Granting item: "+productId);
		}
		
		int roster = GetRosterIndex(productId);

		GameManager.SaveData.UnlockPlayerRoster(roster);
		GameManager.SaveData.Save();
		
		UIManager.Instance.HideConnecting();

		if(PanelSettings.OnPlayerRosterUnlockedEvent != null)
			PanelSettings.OnPlayerRosterUnlockedEvent(roster);
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("Item",productId);
		AnalyticsManager.LogEventParameters("Store Restore",parameters);

		currentPurchaseID = null;
		if(_bIAPRestore)
		{
			UIManager.Instance.ShowPopup("PopupSuccessTitle","PopupRestoreComplete");
		}
		else
		{
			UIManager.Instance.ShowPopup("PopupSuccessTitle","PopupPurchaseComplete"+(roster+1));
		}
		AudioManager.Instance.PlayAudio(AudioManager.SFXType.UI,"Select");
		_bIAPRestore = false;
	}
	
	static void OnBillingNotSupported(string error)
	{
		Debug.LogError("GoogleIAB not supported, error: "+error);
		_bIAPAvailable = false;
		// The error popup appears only when a reinit or restore is pending. The initial start just
		// marks billing as unavailable.
		if(_bIAPReinit || _bIAPRestore)
		{
			_bIAPReinit = _bIAPRestore = false;
			UIManager.Instance.HideConnecting();
			UIManager.Instance.ShowPopup("PopupErrorTitle","PopupErrorStore");
		}
	}
	
	static void OnBillingSupported()
	{
		Debug.Log("GoogleIAB supported!");
		_bIAPAvailable = true;
		
		GoogleIAB.queryInventory(expectedSKUs);
	}

	static void OnSuccess_QueryIAP(List<GooglePurchase> history, List<GoogleSkuInfo> skus)
	{
		Debug.Log("GooglePurchase List Count: "+history.Count+", GoogleSkuInfo List Count: "+skus.Count);

		List<string> consumeItems = new List<string>();

		Data data = null;
		
		if(_purchasedIAPData == null) _purchasedIAPData = new List<string>();
		else _purchasedIAPData.Clear();

		for(int i = 0, c = history.Count; i < c; i++)
		{
			Debug.Log("GooglePurchase "+(i+1)+"/n"+history[i].ToString());

			// The product being bought right now is kept out of both lists. Its purchase callback
			// handles it instead of this query consuming or restoring it.
			if(string.IsNullOrEmpty(currentPurchaseID) || currentPurchaseID != history[i].productId)
			{
				if(IsConsumable(history[i].productId))
				{
					// Consume it later
					consumeItems.Add(history[i].productId);
					Debug.Log("Adding "+history[i].productId+" to consume list");
				}
				else
				{
					_purchasedIAPData.Add(history[i].productId);
					Debug.Log(history[i].productId+" is not consumable, adding to list");
				}
			}
			else
			{
				Debug.Log("This is currently being purchased, don't queue for auto-consumption.");
			}
		}
		
		if(consumeItems.Count > 0)
		{
			Debug.Log("Consuming "+consumeItems.Count+" products!");
			GoogleIAB.consumeProducts(consumeItems.ToArray());
		}

		if(_currentIAPData == null)_currentIAPData = new Dictionary<string, IAP.Data>();
		else _currentIAPData.Clear();

		// Pre-incremented, so the first SKU gets tier 1 and tiers follow the query order.
		int t = 0;
		for(int i = 0, c = skus.Count; i < c; i++)
		{
			Debug.Log("GoogleSkuInfo "+(t)+"/n"+skus[i].ToString());
			data = new Data(
				skus[i].title,
				skus[i].description,
				skus[i].price,
				skus[i].productId,
				++t,
				GetRosterIndex(skus[i].productId));
			
			_currentIAPData.Add(skus[i].productId, data);
		}
		
		if(InitializeIAP != null)
			InitializeIAP();
		
		// Clearing the reinit flag ends the connecting state that ReinitIAP showed. A pending
		// restore then resumes now that the catalogue and owned list are filled.
		if(_bIAPReinit)
		{
			_bIAPReinit = false;
			UIManager.Instance.HideConnecting();
		}

		if(_bIAPRestore)
		{
			RestoreIAP();
		}
	}
	
	static void OnFailure_QueryIAP(string error)
	{
		Debug.LogError("GoogleIAB query inventory failed, error: "+error);
		_bIAPAvailable = false;
		if(_bIAPReinit || _bIAPRestore)
		{
			_bIAPReinit = _bIAPRestore = false;
			UIManager.Instance.HideConnecting();
			UIManager.Instance.ShowPopup("PopupErrorTitle","PopupErrorStore");
		}
	}
		
	static void OnFailure_PurchaseIAP(string error)
	{
		Debug.LogError("GoogleIAB Purchase Failed, error: "+error);
		UIManager.Instance.HideConnecting();
		UIManager.Instance.ShowPopup("PopupErrorTitle","PopupErrorStore");
		currentPurchaseID = null;
		if(_bIAPRestore)
		{
			_bIAPRestore = false;
		}
	}
	
	static void OnSuccess_PurchaseIAP(GooglePurchase gp)
	{
		Debug.Log("GoogleIAB Purchase Succeeded!  GooglePurchase: "+gp.ToString());
		// Consumable products are granted only after consumption succeeds, through
		// OnSuccess_ConsumePurchase; other products are granted at once.
		if(IsConsumable(gp.productId))
		{
			GoogleIAB.consumeProduct(gp.productId);
		}
		else
		{
			GrantPurchase(gp.productId);
		}
	}
	
	static void OnAwaitingVerification_PurchaseIAP(string str1,string str2)
	{
		Debug.LogWarning("OnAwaitingVerification PurchaseIAP...\n"+str1+"\n"+str2);
	}
	
	/// <summary>
	/// Clears the pending purchase without granting the item.
	/// </summary>
	static void OnFailure_ConsumePurchase(string error)
	{
		Debug.LogError("GoogleIAB Consume Purchase Failed, error: "+error);
		currentPurchaseID = null;
	}
	
	static void OnSuccess_ConsumePurchase(GooglePurchase gp)
	{
		Debug.Log("GoogleIAB Consume Purchase Succeeded!  GooglePurchase: "+gp.ToString());
		GrantPurchase(gp.productId);
	}
}
