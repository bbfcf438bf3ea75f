namespace Soomla.Store.Example{
	/// <summary>
	/// This class holds the list of virtual items you define in your game including LifeTimeVGs virtual currency.
	/// You must pass an instance of this class as a parameter when calling Initialize on SoomlaStore.
	/// </summary>
    public class IAP : IStoreAssets {
        /** Static Final Members **/
		private static string TOKEN_ID			= "tokens_currency";
		private static string TOKEN_TEN_ID       = "lives.ten";
		private static string TOKEN_FIFTY_ID       = "lives.fifty";
		private static string TOKEN_UNLIMITED_ID = "unlimitedlives";
        /** Static Final Virtual Currency **/
		public static VirtualCurrency TOKEN = new VirtualCurrency(
			"10 Tokens",									// name
			"Buy 10 Tokens!", // description
			TOKEN_ID									// item id
		);
        /** Static Final Currency Packs **/
		public static VirtualCurrencyPack TOKEN_TEN = new VirtualCurrencyPack(
			"10 Tokens",                                    // name
            "Buy 10 Tokens!",  // description
			TOKEN_TEN_ID,                                    // item id
			10,                                            // number of currencies in the pack
            TOKEN_ID,                      // the currency associated with this pack
			new PurchaseWithMarket(TOKEN_TEN_ID, 99)     // purchase type and value with real money
		);

        /** Static Final Currency Packs **/
		public static VirtualCurrencyPack TOKEN_FIFTY = new VirtualCurrencyPack(
			"50 Tokens",                                    // name
            "Buy 50 Tokens!",  // description
			TOKEN_FIFTY_ID,                                    // item id
			50,                                            // number of currencies in the pack
            TOKEN_ID,                      // the currency associated with this pack
			new PurchaseWithMarket(TOKEN_FIFTY_ID, 199)     // purchase type and value with real money
		);

		/** Static Final LifetimeVG Goods **/
		public static NonConsumableItem TOKEN_UNLIMITED = new NonConsumableItem(
			"Unlimited Tokens",                                // name
            "Play forever!",  // description
			TOKEN_UNLIMITED_ID,                                // item id
			new PurchaseWithMarket(TOKEN_UNLIMITED_ID, 299)	// the way this virtual good is purchased
		);
		/** IStoreAssets implemenation **/
		
		public int GetVersion(){ 
			// Soomla compares this number to decide whether stored assets need reloading; raise it
			// when items change.
			return 0; 
		}
		
		public VirtualCurrency[] GetCurrencies() {
			return new VirtualCurrency[]{TOKEN};
		}

		/// <summary>
		/// No goods or categories: tokens are a currency, bought as packs.
		/// </summary>
		public VirtualGood[] GetGoods() {
			return new VirtualGood[]{};
		}

		public VirtualCategory[] GetCategories() {
			return new VirtualCategory[]{ };
		}

		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return new VirtualCurrencyPack[]{TOKEN_TEN, TOKEN_FIFTY};
		}

		public NonConsumableItem[] GetNonConsumableItems(){
			return new NonConsumableItem[] { TOKEN_UNLIMITED };
		}
	}
}
