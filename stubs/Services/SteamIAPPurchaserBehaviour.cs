// Stand-in for the Steam in-app purchase service (billing): it initialises with nothing owned, every purchase fails, a restore finds nothing and no DLC is purchased.
using System;
using System.Collections.Generic;
using GameState.Interfaces;
using GameState.Models.Products;
using Purchasing;
using UnityEngine;

public class SteamIAPPurchaserBehaviour : MonoBehaviour, IPurchaser
{
    public event EventHandler<InitializationSuccessEventArgs> IAP_InitializationSuccess;
    public event EventHandler<InitializationFailedEventArgs> IAP_InitializationFailed;
    public event EventHandler<PurchaseFailedEventArgs> IAP_PurchaseFailed;
    public event EventHandler<PurchaseSuccessEventArgs> IAP_PurchaseSuccess;

    public bool IsInitialized { get; private set; }

    public void Initialize(Dictionary<string, ProductType> fullCatalog)
    {
        IsInitialized = true;
        if (IAP_InitializationSuccess != null)
        {
            IAP_InitializationSuccess(this, new InitializationSuccessEventArgs { OwnedSKUs = new string[0] });
        }
    }

    public ProductMetadata GetProductMetadata(string sku)
    {
        return null;
    }

    public void BuyProductSKU(string SKU)
    {
        if (IAP_PurchaseFailed != null)
        {
            IAP_PurchaseFailed(this, new PurchaseFailedEventArgs { SKU = SKU });
        }
    }

    public void RestorePurchases(Action<bool> callback)
    {
        callback(false);
    }

    public void TryRecordConsumableItems(string[] itemIDs)
    {
    }

    public PurchaseStatus GetDLCPurchaseStatus(string storeSKU)
    {
        return PurchaseStatus.NotPurchased;
    }
}
