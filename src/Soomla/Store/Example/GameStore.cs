/*
 * Wraps the Soomla store. A GameStore that finds SocialGlobalVar.isIAPInstantiated unset
 * subscribes to store events and initializes the store with the IAP assets, and each change
 * mirrors the token balance and the unlimited unlock into SocialGlobalVar for other code to read.
 * Purchases start in StartBuy and finish in onBought or OnCancelBuy; granting and spending tokens
 * go straight to StoreInventory.
 */
using UnityEngine;
using System;

namespace Soomla.Store.Example {
	public enum StoreItem { TOKENS10, TOKENS50, TOKENUNLIMITED }

	public class GameStore : MonoBehaviour {
		static GameStore instance;

		bool storeInitialisedFlag; bool purchaseCompleted; bool restoreFinished;
		string lastEvent;
		

	public static GameStore Instance{
			get{return instance;}
		}

		// Static, so a GameStore created again, which does not start the store, still sees it ready
		// and its purchases finish.
		static bool _buying = false;
		static bool _storeInit = false;
		private int numBought = 0;
		int numUpdated = 0;

		void Awake(){
			instance = this;
		}

		void Start() {
			if (!SocialGlobalVar.isIAPInstantiated){
				StartStore();
			}
		}

		void StartStore(){
			Debug.Log("STARTING STORE");
			StoreEvents.OnMarketPurchase += onBought;
			StoreEvents.OnMarketPurchaseCancelled += OnCancelBuy;
			StoreEvents.OnRestoreTransactionsFinished += onRestoredTransaction;
			StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
			SoomlaStore.Initialize(new IAP());
			SocialGlobalVar.isIAPInstantiated = true;
			
			//Give the player the starting tokens the first time he plays
			if (!SocialPlayerDetails.Instance.hasPlayedBefore()){
				// This is a first-run grant of maxTokens, recorded so that later runs skip it.
				StoreInventory.GiveItem(IAP.TOKEN.ItemId, SocialGlobalVar.maxTokens);
				SocialPlayerDetails.Instance.SetPlayedBefore();

			}
			// The mirrored values are read now and again once the initialized event arrives.
			UpdateBoughtUnlock();
			UpdateTokenCount();
  		}

		void onSoomlaStoreInitialized(){
			Debug.Log("STORE IS INITIALISED");
			_storeInit = true;
			SocialGlobalVar.storeReady = true;
			storeInitialisedFlag = true;
			SocialGlobalVar.isIAPStoreInstantiated = true;
			UpdateBoughtUnlock();
			UpdateTokenCount();	
		}

		public void StartBuy(StoreItem itemToPurchase){
			// Before the store reports ready, a buy request is only logged and _buying stays
			// unchanged.
			if (!_storeInit){
				Debug.Log("Store not ready");
				return;
			}
			Debug.Log( "START BUY");
			// _buying stays true until onBought or OnCancelBuy clears it.
			_buying = true;

			PurchasableVirtualItem item = null;

			switch (itemToPurchase){
				case StoreItem.TOKENS10:
				item = IAP.TOKEN_TEN;
				break;
				case StoreItem.TOKENS50:
				item = IAP.TOKEN_FIFTY;
				break;
				case StoreItem.TOKENUNLIMITED:
				item = IAP.TOKEN_UNLIMITED;
				break;
			}

			try {
				StoreInventory.BuyItem(item.ItemId);
			} catch (Exception e) {
				Debug.Log("SOOMLA/UNITY" + e.Message);
			}
		}	

		public void GiveToken(int num){
			if (num > 0){
				StoreInventory.GiveItem(IAP.TOKEN.ItemId, num);
				UpdateTokenCount();
			}
		}

		public bool SpendToken(){
			// The balance is read fresh from the inventory before deciding.
			int tokens = UpdateTokenCount();
			
			// With the unlock owned, the spend succeeds and deducts nothing; otherwise one token
			// is taken. With 3 tokens the balance becomes 2 and it returns true; with 0 tokens and
			// no unlock it returns false.
			if (tokens > 0 || SocialGlobalVar.boughtUnlock){
				if (!SocialGlobalVar.boughtUnlock){
					StoreInventory.TakeItem(IAP.TOKEN.ItemId, 1);
					UpdateTokenCount();
				}
				return true;
			}
			return false;
		}

		public void StartRestore(){
			Debug.Log( "START RESTORE");
			SoomlaStore.RestoreTransactions();
		}
	
		public bool IsProcessingBuy(){
			return _buying;
		}

		public bool IsReady(){
			return _storeInit;
		}

		public void onBought(PurchasableVirtualItem item, string s1, string s2){
			_buying = false;
			lastEvent = "bought";
			numBought ++;
			Debug.Log( "Soomla bought Successful!");
			new MobileNativeMessage("Game Store", "You have purchased '" + item.Name + "'!");

			// The unlimited item only updates the unlock flag, and this object is deactivated once
			// the unlock is confirmed; a currency pack changes the balance instead.
			if (item.ItemId.Equals(IAP.TOKEN_UNLIMITED.ItemId)){
					if (UpdateBoughtUnlock()){
						gameObject.SetActive(false);
				}
			}else{
				UpdateTokenCount();
			}
			this.purchaseCompleted = true;
		}

		void OnCancelBuy(PurchasableVirtualItem item){
			_buying = false;
			new MobileNativeMessage("Game Store", "You have cancelled your purchase!");
		}
	
		private void onRestoredTransaction(bool success){
			
			Debug.Log("Restored " + (success ? "Successfully!" : " Failed!") + "!");
			// A restore can change both the balance and the unlock, so both are mirrored.
			UpdateTokenCount();
			UpdateBoughtUnlock();
 			restoreFinished = true; 
		}

		private int UpdateTokenCount(){
			SocialGlobalVar.tokens = StoreInventory.GetItemBalance(IAP.TOKEN.ItemId);
			return SocialGlobalVar.tokens;
		}
		
		private bool UpdateBoughtUnlock(){
			SocialGlobalVar.boughtUnlock = BoughtUnlock();
			return SocialGlobalVar.boughtUnlock;
		}

		private bool BoughtUnlock(){
			return StoreInventory.NonConsumableItemExists(IAP.TOKEN_UNLIMITED.ItemId);
		}
	}
}
