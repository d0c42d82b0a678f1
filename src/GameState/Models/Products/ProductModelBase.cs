using Config.Store;
using GameState.Models.Products;
using GameState.Persistence.Models;
using System;
using System.Linq;

namespace GameState.Models.Products
{
    public enum ProductType
    {
        NonConsumable,
        Consumable
    }

    /// <summary>
    /// This represents the saved state of any product. It tracks if every purchased also how many times.
    /// This class is marked abstract because the Configure is not called.
    /// Must be configured inside the inheriting class
    /// </summary>
    public abstract class ProductModelBase : ModelBase
    {
        protected ProductConfigBase _productConfig;
        public abstract ProductType ProductType { get; }

        protected abstract object DoProductProvisioning(bool isRestoring = false);

        protected ProductModelBase() : base() { }

        /// <summary>
        /// Assigned in Configure, and Parent must be a StoreModel.
        /// </summary>
        public StoreModel Store { get; protected set; }

        /// <summary>
        /// This is flag set when initialized from the platform store (Steam, etc.) 
        /// that tells us we're capable of actually selling this product
        /// </summary>
        public bool ReadyToSell { get; protected set; }

        /// <summary>
        /// The platform specific metadata that is used for ui purposes
        /// Set this after Steam initialization (ReadyToSell : true)
        /// </summary>
        public ProductMetadata Metadata { get; protected set; }

        /// <summary>
        /// This is the platform specific ID for the product
        /// </summary>
        public string StoreSKU { get; protected set; }

        /// <summary>
        /// Changes only through Provision, loading or Unprovision.
        /// </summary>
        public int QuantityProvisioned { get; private set; }

        /// <summary>
        /// Assigns the platform store metadata to the product. Must have same store SKU
        /// </summary>
        public void PrepareForSale(ProductMetadata metadata)
        {
            // StoreSKU is set only in Configure, so the SKU check below depends on it.
            if (!IsConfigured)
                throw new Exception("Cannot set product metadata before configuring");

            // An exact, case-sensitive string comparison.
            if (metadata.StoreSKU != this.StoreSKU)
                throw new ArgumentException("SKU on product metadata does not match the product model's SKU");

            Metadata = metadata;
            ReadyToSell = true;
        }

        /// <summary>
        /// This is method that performs the actual product provisioning
        /// This uses the underlying product model and fulfils all requirements based
        /// on the product specific state
        /// </summary>
        public object Provision(bool saveGame = true, bool isRestoring = false)
        {
            // Provisioning runs before the count rises, so if it throws, the count stays
            // unchanged.
            object ret = this.DoProductProvisioning(isRestoring);
            this.QuantityProvisioned += 1;

            // Passing false skips the save flag for this provisioning.
            if (saveGame == true)
                this.Store.Game.SetSaveFlag();

            return ret;
        }

        protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);

            // Unique settings for Product
            _productConfig = (ProductConfigBase)config;
            Store = (StoreModel)Parent;

            StoreSKU = _productConfig.StoreSKU;

            // No purchases
            QuantityProvisioned = 0;
        }

        public override PersistableObjectBase ToPersistableObject()
        {
            // Only the provisioned count is saved. ReadyToSell and Metadata are not, so
            // PrepareForSale is needed again after a load.
            var persist = new PersistProduct()
            {
                ID = ID,
                QuantityProvisioned = this.QuantityProvisioned,
            };

            return persist;
        }

        protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
        {
            var persist = (PersistProduct)persistableObject;

            this.QuantityProvisioned = persist.QuantityProvisioned;
        }

        protected void Unprovision()
        {
            // Clears the count outright, whatever it was.
            QuantityProvisioned = 0;
        }
    }
}
