/*
 * Non-consumable store product that grants one character, which it looks up from the game during
 * configuration and revokes along with the product.
 */
using Config.Store;
using GameState.Persistence.Models;

namespace GameState.Models.Products
{
    public class CharacterProductModel : NonConsumableProductModel
    {
        public CharacterProductModel() : base() { }

        public override void RevokePurchase()
        {
            // The base revoke zeroes QuantityProvisioned before the character's own purchase is
            // revoked.
            base.RevokePurchase();
            ((CharacterModel)Product).RevokePurchase();
        }

        protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);

            // Look up the character this product purchase is for
            CharacterProductConfig charConfig = (CharacterProductConfig)config;
            // The base Configure sets Store first, so Store.Game is available for this lookup.
            this.Product = Store.Game.FindCharacter(charConfig.Character.InternalID);
        }
    }
}
