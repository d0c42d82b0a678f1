/*
 * Declares contracts for a store item that may need buying and for an in-app purchase service,
 * plus a three-state purchase status enum and a Steam result enum.
 */
using GameState.Models.Products;
using System;
using System.Collections.Generic;
using Purchasing;

namespace GameState.Interfaces
{
  public interface INonConsumable
  {
    string ID { get; }
    bool RequiresPurchase { get; }
    bool IsPurchased { get; }
    void Purchase(bool isRestoring = false);
  }

  public interface IPurchaser
  {
    /// <summary>
    /// Initialization and purchase outcomes surface through these four events, since Initialize and
    /// BuyProductSKU return void.
    /// </summary>
    event EventHandler<InitializationSuccessEventArgs> IAP_InitializationSuccess;
    event EventHandler<InitializationFailedEventArgs> IAP_InitializationFailed;
    event EventHandler<PurchaseFailedEventArgs> IAP_PurchaseFailed;
    event EventHandler<PurchaseSuccessEventArgs> IAP_PurchaseSuccess;

    bool IsInitialized { get; }

    void Initialize(Dictionary<string, ProductType> fullCatalog);
    ProductMetadata GetProductMetadata(string sku);
    void BuyProductSKU(string SKU);
    void RestorePurchases(Action<bool> callback);
    void TryRecordConsumableItems(string[] itemIDs);
    PurchaseStatus GetDLCPurchaseStatus(string storeSKU);
  }
}

namespace Purchasing
{
  /// <summary>
  /// Unknown allows a status that is neither confirmed Purchased nor NotPurchased.
  /// </summary>
  public enum PurchaseStatus { NotPurchased, Purchased, Unknown }
}

namespace Purchasing.Steam
{
  public enum ResultStatus { SUCCESS, ERROR }
}
