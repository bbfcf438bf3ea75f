/*
 * Opens a token store screen when its own tk2d UI item is released, and turns each store button
 * into a purchase request. The store buttons get their handlers in OpenStore and lose them in
 * CloseStore, so they respond only while the screen is open. Each buy button records its StoreItem
 * and restarts C_Buy, which waits for the store flag, calls GameStore.StartBuy and polls until the
 * buy is no longer processing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store.Example;
using Soomla.Store;

public class StoreButton : MonoBehaviour {
	
	[SerializeField]
	private tk2dUIItem tokens10Btn;
	
	[SerializeField]
	private tk2dUIItem tokens50Btn;
	
	[SerializeField]
	private tk2dUIItem tokensUnlimited;
	
	[SerializeField]
	private tk2dUIItem closeStoreBtn;
	
	[SerializeField]
	private tk2dUIItem restoreBtn;
	
	StoreItem selectedPurchaseItem;
	
	[SerializeField]
	private GameObject storeScreen;
	
	private bool _buying;
	
	void Start() {
		GetComponent<tk2dUIItem>().OnUp += OpenStore;
	}
	
	/** Buy methods */
	public void OpenStore() {
		Debug.Log("OPEN STORE");
		
		storeScreen.SetActive(true);
		tokens10Btn.OnUp += StartBuy10;
		tokens50Btn.OnUp += StartBuy50;
		tokensUnlimited.OnUp += StartBuyUnlimited;
		closeStoreBtn.OnUp += CloseStore;
		restoreBtn.OnUp += RestorePurchases;
	}
	
	public void CloseStore() {
		storeScreen.SetActive(false);
		tokens10Btn.OnUp -= StartBuy10;
		tokens50Btn.OnUp -= StartBuy50;
		tokensUnlimited.OnUp -= StartBuyUnlimited;
		closeStoreBtn.OnUp -= CloseStore;
		restoreBtn.OnUp -= RestorePurchases;
	}
	
	void StartBuy10() {
		selectedPurchaseItem = StoreItem.TOKENS10;
		
		// The coroutine is started by name so that StopCoroutine with the same name can end an
		// earlier run before the new one starts.
		StopCoroutine("C_Buy");
		StartCoroutine("C_Buy");
	}
	
	void StartBuy50() {
		selectedPurchaseItem = StoreItem.TOKENS50;
		
		StopCoroutine("C_Buy");
		StartCoroutine("C_Buy");
	}
	
	void StartBuyUnlimited() {
		selectedPurchaseItem = StoreItem.TOKENUNLIMITED;
		
		StopCoroutine("C_Buy");
		StartCoroutine("C_Buy");
	}
	
	void RestorePurchases() {
		GameStore.Instance.StartRestore();
	}
	
	/** Private methods */
	
	IEnumerator C_Buy() {
		// _buying guards this button's own purchase, while SocialGlobalVar.isBuying tells other
		// scripts a purchase is under way; once the unlock is bought, no purchase starts.
		if(_buying) {
			yield break;
		}
		if(SocialGlobalVar.boughtUnlock) {
			yield break;
		}
		_buying = true;
		SocialGlobalVar.isBuying = true;
		
		while(!SocialGlobalVar.isIAPStoreInstantiated) {
			yield return null;
		}
		
		Debug.Log("Start Buying...");
		SocialGlobalVar.blockNextAd = true;
		GameStore.Instance.StartBuy(selectedPurchaseItem);
		
		while(GameStore.Instance.IsProcessingBuy()) {
			yield return null;
		}
		
		Debug.Log("Buy Complete!");
		
		_buying = false;
		SocialGlobalVar.isBuying = false;
	}
}
