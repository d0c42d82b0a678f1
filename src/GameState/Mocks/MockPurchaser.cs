/*
 * Fills in the IPurchaser contract in memory. Initialize always succeeds at once with no owned
 * SKUs, so handlers must subscribe before calling it or they miss the event. BuyProductSKU raises
 * the success or the failure event synchronously, according to MockBehaviour. Every SKU that
 * succeeds is remembered so that GetDLCPurchaseStatus reports it as purchased, but only for the
 * life of this instance.
 */
using System;
using System.Collections.Generic;
using GameState.Interfaces;
using GameState.Models.Products;
using Purchasing;
using UnityEngine;

namespace GameState.Mocks
{
    /// <summary>
    /// Store for development and tests. Nothing is owned at start and there are no store listings;
    /// purchases and restores fail unless MockBehaviour allows them. Products bought through it
    /// count as purchased DLC afterwards.
    /// </summary>
    public class MockPurchaser : IPurchaser
    {
        private readonly HashSet<string> _purchasedSKUs = new HashSet<string>();

        public event EventHandler<InitializationSuccessEventArgs> IAP_InitializationSuccess;
        public event EventHandler<InitializationFailedEventArgs> IAP_InitializationFailed;
        public event EventHandler<PurchaseFailedEventArgs> IAP_PurchaseFailed;
        public event EventHandler<PurchaseSuccessEventArgs> IAP_PurchaseSuccess;

        /// <summary>
        /// Optional; without it every purchase fails.
        /// </summary>
        public MockPurchaserBehaviour MockBehaviour { get; set; }

        public bool IsInitialized { get; private set; }

        private bool PurchasesSucceed
        {
            // Checked again on every call, so tests can switch MockBehaviour, or its flag, between
            // purchases.
            get { return MockBehaviour != null && MockBehaviour.PurchasesSucceed; }
        }

        public void Initialize(Dictionary<string, ProductType> fullCatalog)
        {
            IsInitialized = true;
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot leave a null to be invoked.
            var handler = IAP_InitializationSuccess;
            if (handler != null)
            {
                handler(this, new InitializationSuccessEventArgs { OwnedSKUs = new string[0] });
            }
        }

        public ProductMetadata GetProductMetadata(string sku)
        {
            // Returns null for every SKU, so callers get no metadata from this purchaser.
            return null;
        }

        public void BuyProductSKU(string SKU)
        {
            Debug.Log("MockPurchaser: buying " + SKU + (PurchasesSucceed ? " succeeds" : " fails"));
            if (PurchasesSucceed)
            {
                // A HashSet, so buying the same SKU again still raises success and keeps one
                // entry.
                _purchasedSKUs.Add(SKU);
                var handler = IAP_PurchaseSuccess;
                if (handler != null)
                {
                    handler(this, new PurchaseSuccessEventArgs { SKU = SKU });
                }
            }
            else
            {
                var handler = IAP_PurchaseFailed;
                if (handler != null)
                {
                    handler(this, new PurchaseFailedEventArgs { SKU = SKU });
                }
            }
        }

        public void RestorePurchases(Action<bool> callback)
        {
            // Runs the callback synchronously, and it leaves the purchased set unchanged even when
            // it reports success.
            callback(PurchasesSucceed);
        }

        public void TryRecordConsumableItems(string[] itemIDs)
        {
        }

        public PurchaseStatus GetDLCPurchaseStatus(string storeSKU)
        {
            return _purchasedSKUs.Contains(storeSKU) ? PurchaseStatus.Purchased : PurchaseStatus.NotPurchased;
        }
    }
}
