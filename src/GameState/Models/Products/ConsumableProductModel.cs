using GameState.Interfaces;
using GameState.Models.Products;
using GameState.Persistence.Models;

namespace GameState.Models.Products
{
    /// <summary>
    /// This is a model of a in-app purchase product that is consumable - can be purchased more than once.
    /// This is marked as abstract because the Configure is not set, must be done in the inheriting class
    /// </summary>
    public abstract class ConsumableProductModel : ProductModelBase
    {
        protected ConsumableProductModel() : base() { }

        /// <summary>
        /// Consumable products can be bought again, and each provisioning adds one to
        /// QuantityProvisioned.
        /// </summary>
        public override ProductType ProductType
        {
            get { return ProductType.Consumable; }
        }
    }
}
