/*
 * Exposes a weapon pack store product to the UI. Its fields are read live from the product. The
 * localized price values come from optional store metadata and fall back to -1 or null when that
 * metadata is absent. GameUIModel passes StoreSKU to the store for purchases, and uses PackSize,
 * QuantityPurchased and LocalizedPriceString for analytics.
 */
using GameState.Models.Products;
using UnityEngine;
using UnityEngine.UI;

namespace GameState.UIModels
{
    public class WeaponPackUIModel
    {
        WeaponPackProductModel _weaponPackModel;
        public WeaponPackUIModel(WeaponPackProductModel weaponPackModel)
        {
            _weaponPackModel = weaponPackModel;
        }

        public bool ReadyToSell
        {
            get { return _weaponPackModel.ReadyToSell; }
        }

        public string StoreSKU
        {
            get { return _weaponPackModel.StoreSKU; }
        }

        public int PackSize
        {
            get { return _weaponPackModel.PackSize; }
        }

        /// <summary>
        /// Reads the product's QuantityProvisioned value.
        /// </summary>
        public int QuantityPurchased
        {
            get { return _weaponPackModel.QuantityProvisioned; }
        }

        public string Name_BabelID
        {
            get { return _weaponPackModel.Name_BabelID; }
        }

        public string Price
        {
            get
            {
                // Treats the stored price as hundredths. For example, 199 becomes 1.99 and is
                // shown as "$1.99".
                var usd = _weaponPackModel.Price / 100f;
                var usdSign = "$"; 
                return usdSign + usd.ToString();
            }
        }

        public Sprite CrateSprite
        {
            get { return _weaponPackModel.CrateSprite; }
        }

        public decimal LocalizedPrice
        {
            get {
                if (_weaponPackModel.Metadata == null)
                {
                    // Returns -1 when there is no metadata, so callers must treat a negative price
                    // as unknown.
                    return -1;
                }
                return _weaponPackModel.Metadata.LocalizedPrice; 
            }
        }

        public string LocalizedPriceString
        {
            get {
                if (_weaponPackModel.Metadata == null)
                {
                    // Returns null when there is no metadata, so callers must handle a missing
                    // string.
                    return null;
                }
                return _weaponPackModel.Metadata.LocalizedPriceString; 
            }
        }

        public string LocalizedCurrencyCode
        {
            get {

                if (_weaponPackModel.Metadata == null)
                {
                    // Returns null when there is no metadata.
                    return null;
                }
                return _weaponPackModel.Metadata.CurrencyCode; 
            }

        }
    }
}
