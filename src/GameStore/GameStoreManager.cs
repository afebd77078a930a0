/*
 * Builds two static, lazily filled catalogs: real-money coin packs keyed by ProductType, and
 * coin-priced store items keyed by StoreItemType. Lookups scan these catalogs by key or by ID.
 * Creating an instance initialises Google billing with automatic signature checking and starts a
 * product request. BuyProduct re-requests products if none have loaded, makes a consumable
 * purchase and consumes it on success. It then accepts the result only if the purchase has an
 * order ID containing a dot whose prefix matches the one saved in
 * GameStorageManager.Instance.LastAndroidIAP. That prefix is overwritten after each such purchase.
 */
using UnityEngine;
using Prime31;
using Assets;
using Assets.Storage;
using iBoxDB.LocalServer;
using System.Collections.Generic;
using System;
using System.Linq;
using Assets.Scripts.Storage.Models;

namespace GameStore
{
	/// Used to maange product levels and names
	public class GameStoreManager
	{	
		private const string DEBUG_TAG = "GameStore.GameStoreManager => ";
		private const string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";
		
		//<KEY, VALUE>
		static ProductKeyValue[] products;

		//<KEY, VALUE>
		static StoreItemKeyValue[] storeItems;

		private bool testingLicenseLoaded;
		
		/// <summary>
		/// Billing is initialised and told to verify signatures before the first product request is
		/// sent.
		/// </summary>
		public GameStoreManager() 
		{	
			
			GoogleIAB.init( androidPublicKey );
			GoogleIAB.setAutoVerifySignatures(true);
			
			RequestProducts();
		}

		/// For receiving all products existing in the game
		public static ProductKeyValue[] Products
		{
			get
			{	
				if(products == null)
				{
					// The array is built once on first access and shared by every later caller;
					// entries sharing a Key would make the lookups below return only the first of
					// them.
					products = new ProductKeyValue[7];
					// Key is left unset here, so it takes the enum default, FirstCoinsPack.
					products[0] = new ProductKeyValue{ Value = new ProductData{ Id = "infinity.coinspack.firstpack", Name = "4.000", Description = "4.000 Coins", Price = "$0.99", Amount = 1, Coins = 4000 } };
					products[1] = new ProductKeyValue{ Key = ProductType.SecondCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.secondpack", Name = "8.440", Description = "8.440 Coins", Price = "$1.99", Amount = 2, Coins = 8440 } };
					products[2] = new ProductKeyValue{ Key = ProductType.ThirdCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.thirdpack", Name = "21.900", Description = "21.900 Coins", Price = "$4.99", Amount = 5, Coins = 21900 } };
					products[3] = new ProductKeyValue{ Key = ProductType.FourthCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.fourthpack", Name = "45.400", Description = "45.400 Coins", Price = "$9.99", Amount = 10, Coins = 45400 } };
					products[4] = new ProductKeyValue{ Key = ProductType.FifthCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.fifthpack", Name = "70.500", Description = "70.500 Coins", Price = "$14.99", Amount = 15, Coins = 70500 } };
					products[5] = new ProductKeyValue{ Key = ProductType.SixthCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.sixthpack", Name = "195.000", Description = "195.000 Coins", Price = "$39.99", Amount = 40, Coins = 195000 } };
					products[6] = new ProductKeyValue{ Key = ProductType.SeventhCoinsPack, Value = new ProductData{ Id = "infinity.coinspack.seventhpack", Name = "302.000", Description = "302.000 Coins", Price = "$59.99" , Amount = 60, Coins = 302000 } };
				}
				
				return products;
			}
		}

		/// Every product is defined by a Product Type that all have an associated key
		public enum ProductType
		{
			FirstCoinsPack,
			SecondCoinsPack,
			ThirdCoinsPack,
			FourthCoinsPack,
			FifthCoinsPack,
			SixthCoinsPack,
			SeventhCoinsPack
		}
		
		/// The product has an Id, a Name, a Description and a Price
		public struct ProductData
		{
			public string Id;
			public string Name;
			public string Description;
			public string Price;
			public int Amount;
			public int Coins;
		}

		/// The product key and value are the type and the product
		public struct ProductKeyValue
		{
			public ProductType Key;
			public ProductData Value;
		}

		/// Return a ProductData for a certain ProductType
		public static ProductData GetProductData( ProductType type )
		{
			// FirstOrDefault on a struct array never returns null: with no match it returns the
			// default ProductKeyValue, whose Value has null strings and zero Amount and Coins.
			return Products.Where( p => p.Key == type ).FirstOrDefault().Value;
		}

		/// Return a ProductType for a certain Product Id
		public static ProductType GetProductTypeById(string id)
		{
			// An unknown ID yields the default entry, whose Key is 0, so
			// GetProductTypeById("unknown") returns FirstCoinsPack, just as a real match on the
			// first pack would.
			return Products.Where(p => p.Value.Id == id).FirstOrDefault().Key;
		}

		/// Every item existing in the store
		public static StoreItemKeyValue[] StoreItems
		{
			get
			{
				if(storeItems == null)
				{
					// Power-up entries have three levels with rising prices, e.g. the magnet goes
					// 1600, 4800, 14400, each three times the last. Consumable entries have nine
					// levels at one flat price; the first of these sets no Level and so has Level
					// 0.
					storeItems = new StoreItemKeyValue[6];
					storeItems[0] = new StoreItemKeyValue{ Key = StoreItemType.MagnetPowerUp, Value = new StoreItemData{ Title = "Upgrade your magnet", Description = "Enhance the magnetic field radius and collect even more coins!", Levels = new StoreItemLevelData[3] { new StoreItemLevelData{ Level = 1,Price = 1600 }, new StoreItemLevelData{ Level = 2,Price = 4800 }, new StoreItemLevelData{ Level = 3,Price = 14400 } } } };
					storeItems[1] = new StoreItemKeyValue{ Key = StoreItemType.TimeFreezePowerUp, Value = new StoreItemData{ Title = "Upgrade your Time Freezer", Description = "Boost the time freeze duration and grant more chances to make points!", Levels = new StoreItemLevelData[3] { new StoreItemLevelData{ Level = 1,Price = 2400 }, new StoreItemLevelData{ Level = 2,Price = 8400 }, new StoreItemLevelData{ Level = 3,Price = 29400 } } } };
					storeItems[2] = new StoreItemKeyValue{ Key = StoreItemType.DoubleCoinsPowerUp, Value = new StoreItemData{ Title = "Upgrade your Coins Multiplier", Description = "Upgrade the duration of the coin multiplier, get two from one for longer!", Levels = new StoreItemLevelData[3] { new StoreItemLevelData{ Level = 1,Price = 2800 }, new StoreItemLevelData{ Level = 2,Price = 8960 }, new StoreItemLevelData{ Level = 3,Price = 28672 } } } };
					storeItems[3] = new StoreItemKeyValue{ Key = StoreItemType.PointsMultiplierConsumable, Value = new StoreItemData{ Title = "Points Multiplier", Description = "Feeling in a good scoring day? Double your points in a run!", Levels = new StoreItemLevelData[9] { new StoreItemLevelData{ Price = 4000 }, new StoreItemLevelData{ Level = 1,Price = 4000 }, new StoreItemLevelData{ Level = 2,Price = 4000 }, new StoreItemLevelData{ Level = 3,Price = 4000 }, new StoreItemLevelData{ Level = 4,Price = 4000 }, new StoreItemLevelData{ Level = 5,Price = 4000 }, new StoreItemLevelData{ Level = 6,Price = 4000 }, new StoreItemLevelData{ Level = 7,Price = 4000 }, new StoreItemLevelData{ Level = 8,Price = 4000 } } } };
					storeItems[4] = new StoreItemKeyValue{ Key = StoreItemType.SecondChanceConsumable, Value = new StoreItemData{ Title = "Continue", Description = "Want a second chance? Continue allows you to keep running after the run is over!", Levels = new StoreItemLevelData[9] { new StoreItemLevelData{ Price = 2800 }, new StoreItemLevelData{ Level = 1,Price = 2800 }, new StoreItemLevelData{ Level = 2,Price = 2800 }, new StoreItemLevelData{ Level = 3,Price = 2800 }, new StoreItemLevelData{ Level = 4,Price = 2800 }, new StoreItemLevelData{ Level = 5,Price = 2800 }, new StoreItemLevelData{ Level = 6,Price = 2800 }, new StoreItemLevelData{ Level = 7,Price = 2800 }, new StoreItemLevelData{ Level = 8,Price = 2800 } } } };
					storeItems[5] = new StoreItemKeyValue{ Key = StoreItemType.HeadStartConsumable, Value = new StoreItemData{ Title = "Head Start", Description = "Boost your game start for some time! Go through a tunnel of coins before any obstacle appears!", Levels = new StoreItemLevelData[9] { new StoreItemLevelData{ Price = 1600 }, new StoreItemLevelData{ Level = 1,Price = 1600 }, new StoreItemLevelData{ Level = 2,Price = 1600 }, new StoreItemLevelData{ Level = 3,Price = 1600 }, new StoreItemLevelData{ Level = 4,Price = 1600 }, new StoreItemLevelData{ Level = 5,Price = 1600 }, new StoreItemLevelData{ Level = 6,Price = 1600 }, new StoreItemLevelData{ Level = 7,Price = 1600 }, new StoreItemLevelData{ Level = 8,Price = 1600 } } } };
				}
				
				return storeItems;
			}
		}
		
		/// Every store item is defined by a StoreItemType that all have an associated key
		public enum StoreItemType
		{
			/// <summary>
			/// Numbering starts at 1, so the default value 0 matches no entry, and GetPowerUpData
			/// for an unlisted type returns a StoreItemData whose Levels is null.
			/// </summary>
			MagnetPowerUp = 1,
			DoubleCoinsPowerUp,
			TimeFreezePowerUp,
			SecondChanceConsumable,
			HeadStartConsumable,
			PointsMultiplierConsumable
		}
		
		/// The store item has a Title, a Description and its Levels
		public struct StoreItemData
		{
			public string Title;
			public string Description;
			/// <summary>
			/// For consumables the array index and Level agree, with index 0 holding Level 0.
			/// </summary>
			public StoreItemLevelData[] Levels;
		}
		
		public struct StoreItemLevelData
		{
			public int Level;
			public int Price;
		}

		/// The product key and value are the storeItem type and the storeItem
		public struct StoreItemKeyValue
		{
			public StoreItemType Key;
			public StoreItemData Value;
		}

		/// Return a StoreItemData for a certain StoreItemType
		public static StoreItemData GetPowerUpData( StoreItemType type )
		{
			// Matching is by Key, not by array position: the array lists TimeFreezePowerUp second,
			// while the enum puts DoubleCoinsPowerUp right after MagnetPowerUp.
			return StoreItems.Where( p => p.Key == type ).FirstOrDefault().Value;
		}

		/// <summary>
		/// Set only from the product request callback and never reset, so once it is true
		/// RequestProducts does nothing for the rest of this instance's life.
		/// </summary>
		public bool ProductsAreLoaded { get; private set; }

		public void RequestProducts( Action callback = null )
		{
			if(ProductsAreLoaded)
				return;
			// The same SKU list is passed for both ID arguments of the request.
			string[] skus = Products.Select( p => p.Value.Id).ToArray();
			IAP.requestProductData(skus, skus, new Action<List<IAPProduct>>((productList) =>
				{
					// A null list leaves ProductsAreLoaded false, so a later call, such as the one
					// in BuyProduct, tries again.
					if (productList != null)
					{
						ProductsAreLoaded = true;
					}
					// The callback runs whether or not loading succeeded; callers must check
					// ProductsAreLoaded to tell the two apart.
					if (callback != null)
						callback();
				}));
		}


		public void SetTestMode()
		{
		}

		public void ConsumeProduct(string productId)
		{
			// Passes the ID straight to Google billing without checking it against the Products
			// catalog.
			GoogleIAB.consumeProduct(productId);
		}

		public void BuyProduct(string productId, Action<bool,string> callback)
		{
			// Does nothing once products have loaded; otherwise it starts a new request and the
			// purchase begins without waiting for it.
			RequestProducts();
			IAP.purchaseConsumableProduct(productId, new Action<bool, string, GooglePurchase>((bool result, string error, GooglePurchase purchase) =>
					{
						if(result)
						{
							// Consumption happens before the order ID checks, so a purchase that
							// those checks later mark as failed has still been consumed.
							GoogleIAB.consumeProduct(productId);
							if(purchase != null)
							{
								// For example, an order ID "abc.123" splits into "abc" and "123";
								// an ID with no dot yields a single part, and the purchase is
								// reported as failed.
								string[] split = purchase.orderId.Split('.');
								if(split.Length > 1)
								{
									AndroidIAP lastAndroidIAP = GameStorageManager.Instance.LastAndroidIAP;
									
									// While the saved prefix is null or empty, any prefix is
									// accepted.
									if(!string.IsNullOrEmpty(lastAndroidIAP.OrderIdPrefix))
									{
										if(!split[0].Equals(lastAndroidIAP.OrderIdPrefix))
										{
											result = false;
										}
									}
									// The new prefix is stored even when it did not match, so a
									// mismatch fails only this purchase and becomes the reference
									// for the next one.
									lastAndroidIAP.OrderIdPrefix = split[0];
									// Writing the value back through the property hands the
									// updated prefix to GameStorageManager.
									GameStorageManager.Instance.LastAndroidIAP = lastAndroidIAP;
								}
								else
								{
									result = false;
								}
							}
							else
							{
								// A successful result that arrives with no purchase object is also
								// turned into a failure.
								result = false;
							}
						}
						// error comes unchanged from the purchase call, so a failure set by the
						// checks above carries no message of its own.
						if (callback != null)
							callback(result,error);
					}));

		}
	}
}
