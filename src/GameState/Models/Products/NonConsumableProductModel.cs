using GameState.Interfaces;
using GameState.Models.Products;
using GameState.Persistence.Models;

namespace GameState.Models.Products
{
    /// <summary>
    /// This is a model of a non-consumable in-app purchase product - product can only be purchased once.
    ///This is marked as abstract because the Configure is not set, must be done in the inheriting class
    /// </summary>
    public abstract class NonConsumableProductModel : ProductModelBase
    {
        protected NonConsumableProductModel() : base() { }
        public override ProductType ProductType
        {
            get { return ProductType.NonConsumable; }
        }

        public INonConsumable Product { get; protected set; }

        public bool IsOwned
        {
            get
            {
                // Owned after any provisioning. RevokePurchase resets the count to zero.
                return QuantityProvisioned > 0;
            }
        }

        public virtual void RevokePurchase()
        {
            Unprovision();
        }

        protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            // Runs after the base sets StoreSKU from config, and replaces it with the Steam app ID
            // as a string.
            this.StoreSKU = _productConfig.SteamAppID.ToString();
        }

        protected override object DoProductProvisioning(bool isRestoring = false)
        {
            // A product already purchased is not purchased again, though Provision still counts
            // the call.
            if (!Product.IsPurchased)
                Product.Purchase(isRestoring);

            return Product;
        }
    }
}
