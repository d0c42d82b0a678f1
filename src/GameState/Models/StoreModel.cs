/*
 * Sells episodes, standalone characters and weapon packs through an IAP purchaser and records what
 * has been provisioned. Configure builds the product arrays from the store config. Initialize must
 * come after it: it subscribes to the purchaser's events and registers one product type per SKU.
 * Once the purchaser reports success, products get their metadata and already-owned SKUs are
 * provisioned. Purchases go through PurchaseProduct, which holds at most one pending purchase in
 * _storeInitiatedPurchase. The purchase success and failure events later finish it by calling the
 * caller's callback and clearing it. Provisioned quantities and sold weapon IDs are saved to and
 * restored from a PersistStore.
 */
using Config;
using Config.Store;
using GameState.Interfaces;
using GameState.Models.Products;
using GameState.Persistence.Models;
using Purchasing;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameState.Models
{
	public class StoreModel : ModelBase
	{
		private class Purchase
		{
			public ProductModelBase Product;
			public Action<object> SuccessCallback;
			public Action FailureCallback;
		}

		private StoreConfig _storeConfig;
		private IPurchaser _iapPurchaser;
		/// <summary>
		/// Holds the single purchase started from this model and still awaiting a purchaser event.
		/// Null means none is pending.
		/// </summary>
		private Purchase _storeInitiatedPurchase = null;

		/// <summary>
		/// Created empty in Configure, so SoldWeapons and loading must not run before
		/// configuration.
		/// </summary>
		private List<WeaponModel> _soldWeapons;

		#region Properties

		public GameModel Game { get; protected set; }
		public bool IsInitialized { get; protected set; }

		public NonConsumableProductModel[] NonConsumableProducts { get; protected set; }
		public ConsumableProductModel[] ConsumableProducts { get; protected set; }
		public ProductModelBase[] AllProducts { get; protected set; }

		#endregion

		#region Constructors

		public StoreModel()
		{

		}

		#endregion

		#region Methods

		public void Initialize(IPurchaser iapPurchaser)
		{
			// Order matters: the product arrays built by Configure are needed to build the
			// purchaser's SKU dictionary.
			if (!IsConfigured)
			{
				throw new Exception("Cannot initialize store model before it is configured");
			}

			if (iapPurchaser == null)
			{
				throw new ArgumentNullException("IAP Purchaser is null");
			}

			_iapPurchaser = iapPurchaser;
			_iapPurchaser.IAP_InitializationSuccess += OnIAP_InitializationSuccess;
			_iapPurchaser.IAP_InitializationFailed += OnIAP_InitializationFailed;
			_iapPurchaser.IAP_PurchaseFailed += OnIAP_PurchaseFailed;
			_iapPurchaser.IAP_PurchaseSuccess += OnIAP_PurchaseSuccess;

			InitializeIAPPurchaser();
		}
		public void RestorePurchases(Action<bool> callback)
		{
			if (callback == null)
			{
				throw new Exception("Restore purchases callback is null");
			}

			// While a purchase is pending, the method returns without ever invoking the callback.
			if (_storeInitiatedPurchase != null)
			{
				return;
			}
			if (!IsConfigured || _iapPurchaser == null || !_iapPurchaser.IsInitialized)
			{
				callback(false);
				return;
			}

			_iapPurchaser.RestorePurchases(callback);
		}

		public bool IsPurchaseInProgress(string SKU)
		{
			if (!IsConfigured || !_iapPurchaser.IsInitialized)
			{
				throw new Exception("Cannot check for purchase in progress: store is not configured or IAP Purchaser has not been initialized");
			}

			// The answer depends only on whether any store-initiated purchase is pending, whatever
			// SKU is passed in.
			return _storeInitiatedPurchase != null;
		}

		public void SoldWeapons(IEnumerable<WeaponModel> weaponsInPack)
		{
			_soldWeapons.AddRange(weaponsInPack);
		}

		public void PurchaseWeapons(string sku, Action<object> successCallback, Action failureCallback)
		{
			// An unknown SKU yields null here, which PurchaseProduct rejects with
			// ArgumentNullException.
			var weaponsPack = ConsumableProducts.FirstOrDefault(p => p.StoreSKU == sku);
			PurchaseProduct(weaponsPack, successCallback, failureCallback);
		}
		public void PurchaseEpisode(EpisodeModel episode, Action<object> successCallback, Action failureCallback)
		{
			var episodeItem = FindNonConsumableProductModel(episode);
			PurchaseProduct(episodeItem, successCallback, failureCallback);
		}
		public void PurchaseCharacter(CharacterModel character, Action<object> successCallback, Action failureCallback)
		{
			// A character that is the default for an episode is sold as that episode's product, so
			// buying it buys the episode. Otherwise the character itself is looked up.
			INonConsumable characterItem = character.DefaultForEpisode != null ? (INonConsumable)character.DefaultForEpisode : (INonConsumable)character;

			var item = FindNonConsumableProductModel(characterItem);
			PurchaseProduct(item, successCallback, failureCallback);
		}

		public bool IsAnyProductPurchased()
		{
			// True if any product has a provisioned quantity above zero, or if any episode or
			// character in the game is marked purchased.
			bool anyProductProvisioned = AllProducts.Any(p => p.QuantityProvisioned > 0);
			bool anyContentPurchased = Game.AllEpisodes.Any(e => e.IsPurchased) || Game.AllCharacters.Any(c => c.IsPurchased);
			return anyProductProvisioned || anyContentPurchased;
		}

		public void TryVerifyDLCPurchases()
		{
			// Reconciles local ownership with the purchaser for products that require purchase. It
			// grants items the purchaser reports as bought and revokes those it reports as not
			// bought. Any other status leaves the product unchanged.
			var dlcProducts = NonConsumableProducts.Where(p => p.Product.RequiresPurchase);
			foreach (var product in dlcProducts)
			{
				var status = _iapPurchaser.GetDLCPurchaseStatus(product.StoreSKU);
				if (!product.Product.IsPurchased && status == PurchaseStatus.Purchased)
				{
					product.Product.Purchase(true);
				}
				else if (product.Product.IsPurchased && status == PurchaseStatus.NotPurchased)
				{
					product.RevokePurchase();
				}
			}
		}

		public void TryRecordConsumableItems(string[] itemIDs)
		{
			_iapPurchaser.TryRecordConsumableItems(itemIDs);
		}

		#endregion

		private NonConsumableProductModel FindNonConsumableProductModel(INonConsumable item)
		{
			// Matches by reference to the episode or character object, and throws if no product
			// sells it.
			var itemProduct = NonConsumableProducts.FirstOrDefault(e => e.Product == item);
			if (itemProduct == null)
			{
				throw new Exception("Could not find non-consumable product for item: " + item.ID);
			}
			return itemProduct;
		}

		private void PurchaseProduct(ProductModelBase product, Action<object> successCallback, Action failureCallback)
		{
			if (!IsConfigured || !_iapPurchaser.IsInitialized)
			{
				throw new Exception("Cannot purchase episode: store is not configured or IAP Purchaser has not been initialized");
			}

			if (product == null)
			{
				throw new ArgumentNullException("Product is null");
			}
			if (successCallback == null || failureCallback == null)
			{
				throw new ArgumentNullException("Success and/or failure callback is cull");
			}

			// A second purchase request while one is pending is dropped silently, and neither
			// callback runs.
			var pendingPurchase = IsPurchaseInProgress(product.StoreSKU);

			if (pendingPurchase)
			{
				return;
			}

			var purchase = new Purchase()
			{
				Product = product,
				SuccessCallback = successCallback,
				FailureCallback = failureCallback
			};

			// The pending purchase is recorded before BuyProductSKU so that purchaser events
			// raised for it can find it.
			_storeInitiatedPurchase = purchase;
			_iapPurchaser.BuyProductSKU(purchase.Product.StoreSKU);
		}

		private void InitializeIAPPurchaser()
		{
			if (!IsConfigured)
			{
				throw new Exception("Cannot initialize IAP purchaser before configuring the store model");
			}

			// Grouping by SKU and keeping the first product stops ToDictionary from throwing on
			// duplicate SKUs. If two products share a SKU, the one listed first in AllProducts
			// decides that SKU's product type.
			var productDictionary = AllProducts.GroupBy(p => p.StoreSKU).Select(p => p.First()).ToDictionary(p => p.StoreSKU, p => p.ProductType);

			_iapPurchaser.Initialize(productDictionary);
		}

		#region PersistableData

		public override PersistableObjectBase ToPersistableObject()
		{
			// Only products with a provisioned quantity above zero are saved; unsaved products
			// keep their configured state on load.
			var productsToPersist = AllProducts.Where(p => p.QuantityProvisioned > 0).Select(p => new PersistProduct()
			{
				ID = p.ID,
				QuantityProvisioned = p.QuantityProvisioned
			}).ToArray();

			var soldWeaponIDs = _soldWeapons.Select(w => w.ID).ToArray();


			return new PersistStore()
			{
				ID = this.ID,
				Purchases = productsToPersist,
				SoldWeapons = soldWeaponIDs
			};
		}
		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			var persistedStore = (PersistStore)persistableObject;

			if (persistedStore.Purchases != null)
			{
				foreach (var persistedProduct in persistedStore.Purchases)
				{
					// First throws if a saved product ID no longer exists in the configured
					// products.
					var actualProduct = AllProducts.First(p => p.ID == persistedProduct.ID);
					actualProduct.FromPersistableObject(persistedProduct);
				}
			}

			if (persistedStore.SoldWeapons != null)
			{
				foreach (var weaponID in persistedStore.SoldWeapons)
				{
					// Saved weapon IDs that match no weapon are skipped; SingleOrDefault throws if
					// two weapons share the ID. Loaded weapons are appended to the existing list.
					var weaponActual = Game.AllWeapons.SingleOrDefault(w => w.ID == weaponID);
					if (weaponActual != null)
					{
						_soldWeapons.Add(weaponActual);
					}
				}
			}
		}

		#endregion

		protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
		{
			base.Configure(config, parent, setIndex);
			_storeConfig = (StoreConfig)config;
			Game = (GameModel)Parent;

			List<NonConsumableProductModel> nonConsumableProducts = new List<NonConsumableProductModel>();
			// Null or empty config lists leave the matching arrays empty rather than null.
			// AllProducts lists non-consumables first, then consumables, and that order decides
			// which product wins for a duplicate SKU.
			if (_storeConfig.EpisodesForSale != null && _storeConfig.EpisodesForSale.Count > 0)
			{
				var episodeProducts = CreateChildModels<EpisodeProductConfig, EpisodeProductModel>(this, _storeConfig.EpisodesForSale);
				nonConsumableProducts.AddRange(episodeProducts);
			}
			if (_storeConfig.StandaloneCharactersForSale != null && _storeConfig.StandaloneCharactersForSale.Count > 0)
			{
				var characters = CreateChildModels<CharacterProductConfig, CharacterProductModel>(this, _storeConfig.StandaloneCharactersForSale);
				nonConsumableProducts.AddRange(characters);
			}
			NonConsumableProducts = nonConsumableProducts.ToArray();

			List<ConsumableProductModel> consumableProducts = new List<ConsumableProductModel>();
			if (_storeConfig.WeaponPacksForSale != null && _storeConfig.WeaponPacksForSale.Count > 0)
			{
				var weaponPacks = CreateChildModels<WeaponPackProductConfig, WeaponPackProductModel>(this, _storeConfig.WeaponPacksForSale);
				consumableProducts.AddRange(weaponPacks);
			}
			ConsumableProducts = consumableProducts.ToArray();

			List<ProductModelBase> allProducts = new List<ProductModelBase>();
			allProducts.AddRange(NonConsumableProducts);
			allProducts.AddRange(ConsumableProducts);
			AllProducts = allProducts.ToArray();

			_soldWeapons = new List<WeaponModel>();
		}

		#region IAP Purchaser Event Handlers

		private void OnIAP_InitializationSuccess(object sender, InitializationSuccessEventArgs e)
		{
			for (int i = 0; i < AllProducts.Length; i++)
			{
				// Each product is set up in its own try block, so one failing product is logged
				// and the rest are still prepared. IsInitialized becomes true even if some fail.
				try
				{

					var metadata = _iapPurchaser.GetProductMetadata(AllProducts[i].StoreSKU);
					if (metadata != null)
					{
						AllProducts[i].PrepareForSale(metadata);
					}

					// An owned SKU is provisioned only when its quantity is still zero, so a
					// product restored from the save is not provisioned twice. saveGame is false
					// during this bulk setup.
					if (e.OwnedSKUs != null && e.OwnedSKUs.Length > 0 && e.OwnedSKUs.Contains(AllProducts[i].StoreSKU) && AllProducts[i].QuantityProvisioned == 0)
					{
						AllProducts[i].Provision(saveGame: false);
					}
				}
				catch (Exception exc)
				{
					Debug.Log("Error setting up product in purchaser initialization, product SKU: " + AllProducts[i].StoreSKU);
					Debug.Log(exc.Message);
				}
			}
			IsInitialized = true;
		}
		private void OnIAP_InitializationFailed(object sender, InitializationFailedEventArgs e)
		{
			IsInitialized = false;
			Debug.Log("StoreModel IAP Initialization FAILED");
		}
		private void OnIAP_PurchaseFailed(object sender, PurchaseFailedEventArgs e)
		{
			if (_storeInitiatedPurchase == null)
			{
				// A failure event with no pending purchase throws instead of being ignored.
				throw new Exception("Purchase object could not be found for successful purchase of SKU " + e.SKU);
			}
			_storeInitiatedPurchase.FailureCallback();
			_storeInitiatedPurchase = null;
		}
		private void OnIAP_PurchaseSuccess(object sender, PurchaseSuccessEventArgs e)
		{
			if(_storeInitiatedPurchase != null)
			{
				// The callback gets what Provision returns: the product, or a weapon pack's weapons.
				object hasUnlock = _storeInitiatedPurchase.Product.Provision();
				_storeInitiatedPurchase.SuccessCallback(hasUnlock);
				_storeInitiatedPurchase = null;
			}
			else
			{
				// A success with no store-initiated purchase pending is provisioned by SKU, saving
				// the game, unless that product already has a provisioned quantity. No callback
				// runs in this case.
				var nonConsumableProductModel = AllProducts.FirstOrDefault(p => p.StoreSKU == e.SKU);
				if (nonConsumableProductModel != null && nonConsumableProductModel.QuantityProvisioned == 0)
				{
					nonConsumableProductModel.Provision(saveGame: true);
				}
			}
		}
		#endregion
	}
}
