/*
 * Non-consumable store product tied to one episode, which it finds by ID at configure time and can
 * revoke.
 */
using Config.Store;
using GameState.Interfaces;
using GameState.Persistence.Models;

namespace GameState.Models.Products
{
    public class EpisodeProductModel : NonConsumableProductModel
    {
        EpisodeModel _episode;

        public EpisodeProductModel() : base() { }

        public override void RevokePurchase()
        {
            // Does nothing when the episode was not found or does not require purchase, so
            // QuantityProvisioned is left as it was.
            if (_episode == null || !_episode.RequiresPurchase)
                return;

            base.RevokePurchase();
            _episode.RevokePurchase();
        }

        protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);

            // Look up the episode this product purchase is for
            EpisodeProductConfig episodeConfig = (EpisodeProductConfig)config;
            _episode = Store.Game.FindEpisode(episodeConfig.Episode.InternalID);
            // Stored both as _episode, for the RevokePurchase check, and as the generic Product
            // that non-consumable provisioning uses.
            this.Product = _episode;
        }
    }
}
