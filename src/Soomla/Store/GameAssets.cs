#define UNITY_ANDROID 

using System.Collections.Generic;
using Soomla.Store;

namespace Soomla.Store {
	/// <summary>
	/// This class defines our game's economy, which includes virtual goods, virtual
	/// currencies, categories for our virtual goods, and currency packs with which 
	/// users can buy more currencies.
	/// </summary>
	public class GameAssets : IStoreAssets {


	/** Static Properties **/

		/// <summary>
		/// ID for the Surprise Box.
		/// </summary>
		public const string SURPRISE_BOX_ID = "android.test.purchased";

		/// <summary>
		/// ID for the "No Ads" LifetimeVG
		/// </summary>
		public const string NO_ADS_LIFETIME_PRODUCT_ID = "no_ads";

		/// <summary>
		/// Single-use good, bought through the market product "surprisebox" for 1.99.
		/// </summary>
		public static VirtualGood SURPRISEBOX_GOOD = new SingleUseVG(
			"Surprise Box",
			"Compre uma caixa surpresa que contem um item!",
			"surprisebox",
			new PurchaseWithMarket("surprisebox", 1.99)
		);
		public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
			// Name
			"General", new List<string>(new string[]{
				SURPRISE_BOX_ID
			})
		);
		/// <summary>
		/// A lifetime good is owned once and stays owned after purchase.
		/// </summary>
		public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
			"No Ads",                                      // Name
			"No More Ads!",		    // Description
                                                          	// Item ID
			NO_ADS_LIFETIME_PRODUCT_ID,
			// Purchase type (with Android Market purchase in this case)
			new PurchaseWithMarket(NO_ADS_LIFETIME_PRODUCT_ID, 0.99)
		);


	/** IStoreAssets Implementation **/

		/// <summary>
		/// see parent
		/// </summary>
		public int GetVersion() {
			// SOOMLA compares this version to decide whether to reload stored asset data. Raise it
			// whenever goods change.
			return 0;
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCurrency[] GetCurrencies() {
			// No virtual currencies, so goods are bought only with real money through the market.
			return new VirtualCurrency[]{};
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualGood[] GetGoods() {
			// A good is known to the store only if it is returned here.
			return new VirtualGood[] { SURPRISEBOX_GOOD, NO_ADS_LTVG};
		}
		
		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return new VirtualCurrencyPack[] {};
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCategory[] GetCategories() {
			return new VirtualCategory[] { GENERAL_CATEGORY };
		}
	}
}
