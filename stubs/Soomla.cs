// Stand-in for the Soomla store SDK (billing). Balances are kept in PlayerPrefs. The market answers
// every purchase unpaid, so it is cancelled; only a test's own call may set MarketAnswersPaid, and
// then the pack's currency or the non-consumable item is given and the purchase event raised.
using System;
using System.Linq;
using UnityEngine;

namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCategory[] GetCategories();
		VirtualCurrencyPack[] GetCurrencyPacks();
		NonConsumableItem[] GetNonConsumableItems();
	}

	public abstract class VirtualItem {
		protected VirtualItem(string name, string description, string itemId) {
			Name = name;
			Description = description;
			ItemId = itemId;
		}

		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ItemId { get; private set; }
	}

	public class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType {
		public PurchaseWithMarket(string productId, double price) {
			ProductId = productId;
			Price = price;
		}

		public string ProductId { get; private set; }
		public double Price { get; private set; }
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) {
			PurchaseType = purchaseType;
		}

		public PurchaseType PurchaseType { get; private set; }
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) {
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}

		public int CurrencyAmount { get; private set; }
		public string CurrencyItemId { get; private set; }
	}

	public class NonConsumableItem : PurchasableVirtualItem {
		public NonConsumableItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualGood : PurchasableVirtualItem {
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory { }

	public static class StoreEvents {
		public static Action<PurchasableVirtualItem, string, string> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action OnSoomlaStoreInitialized;
	}

	public static class SoomlaStore {
		internal static IStoreAssets assets;

		/// <summary>False: the market answers unpaid. Only a test's own call sets it.</summary>
		public static bool MarketAnswersPaid;

		public static void Initialize(IStoreAssets storeAssets) {
			assets = storeAssets;
			if (StoreEvents.OnSoomlaStoreInitialized != null) StoreEvents.OnSoomlaStoreInitialized();
		}

		public static void RestoreTransactions() {
			// Reports a finished restore with success at once and restores nothing, unlike the
			// Soomla SDK, which asks the market first and can report failure.
			if (StoreEvents.OnRestoreTransactionsFinished != null) StoreEvents.OnRestoreTransactionsFinished(true);
		}
	}

	public static class StoreInventory {
		static string Key(string itemId) { return "soomla.balance." + itemId; }

		public static int GetItemBalance(string itemId) { return PlayerPrefs.GetInt(Key(itemId), 0); }
		public static void GiveItem(string itemId, int amount) { PlayerPrefs.SetInt(Key(itemId), GetItemBalance(itemId) + amount); }
		public static void TakeItem(string itemId, int amount) { PlayerPrefs.SetInt(Key(itemId), GetItemBalance(itemId) - amount); }
		public static bool NonConsumableItemExists(string itemId) { return GetItemBalance(itemId) > 0; }

		public static void BuyItem(string itemId) {
			PurchasableVirtualItem item = SoomlaStore.assets.GetCurrencyPacks().FirstOrDefault(p => p.ItemId == itemId);
			if (item == null) item = SoomlaStore.assets.GetNonConsumableItems().FirstOrDefault(n => n.ItemId == itemId);
			// Only currency packs and non-consumable items are looked up, so a virtual good's id
			// throws here although the SDK sells goods too; an unknown id throws
			// ArgumentException, where the SDK throws its own VirtualItemNotFoundException.
			if (item == null) throw new ArgumentException("No purchasable item " + itemId);
			if (!SoomlaStore.MarketAnswersPaid) {
				if (StoreEvents.OnMarketPurchaseCancelled != null) StoreEvents.OnMarketPurchaseCancelled(item);
				return;
			}
			VirtualCurrencyPack pack = item as VirtualCurrencyPack;
			if (pack != null) GiveItem(pack.CurrencyItemId, pack.CurrencyAmount);
			else GiveItem(item.ItemId, 1);
			if (StoreEvents.OnMarketPurchase != null) StoreEvents.OnMarketPurchase(item, "market", string.Empty);
		}
	}
}
