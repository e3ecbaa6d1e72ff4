// Stand-in for the Soomla store (Soomla.Store), a billing service that cannot be had here. It keeps
// the goods it is given; the market always answers unpaid, unless a test's own call makes it
// answer paid.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCurrency
	{
	}

	public class VirtualCurrencyPack
	{
	}

	public class VirtualCategory
	{
		public string Name;
		public List<string> GoodItemIds;

		public VirtualCategory(string name, List<string> goodItemIds)
		{
			Name = name;
			GoodItemIds = goodItemIds;
		}
	}

	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;

		internal static void SoomlaStoreInitialized()
		{
			if (OnSoomlaStoreInitialized != null)
				OnSoomlaStoreInitialized();
		}

		internal static void MarketPurchase(PurchasableVirtualItem item)
		{
			if (OnMarketPurchase != null)
				OnMarketPurchase(item, "", new Dictionary<string, string>());
		}
	}

	public static class SoomlaStore
	{
		internal static readonly Dictionary<string, PurchasableVirtualItem> goods = new Dictionary<string, PurchasableVirtualItem>();

		/// <summary>Keeps the goods of the assets by item id, then raises OnSoomlaStoreInitialized.</summary>
		public static void Initialize(IStoreAssets assets)
		{
			goods.Clear();
			foreach (VirtualGood good in assets.GetGoods())
				goods[good.ItemId] = good;
			StoreEvents.SoomlaStoreInitialized();
		}
	}

	/// <summary>The market behind every purchase with real money.</summary>
	public static class Market
	{
		static bool paid;

		/// <summary>Only a test calls this: the market then answers paid, or unpaid again.</summary>
		public static void AnswerPaidInTest(bool answerPaid)
		{
			paid = answerPaid;
		}

		internal static bool Pay(PurchasableVirtualItem item)
		{
			Console.WriteLine("[store] the market answers " + (paid ? "paid" : "unpaid") + " for " + item.ItemId);
			return paid;
		}
	}

	public static class StoreInventory
	{
		/// <summary>An unknown id throws; a good bought with the market is given only when paid.</summary>
		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item;
			if (!SoomlaStore.goods.TryGetValue(itemId, out item))
				throw new KeyNotFoundException("Couldn't find a VirtualItem with itemId: " + itemId);
			if (item.PurchaseType is PurchaseWithMarket && Market.Pay(item))
				StoreEvents.MarketPurchase(item);
		}
	}
}
