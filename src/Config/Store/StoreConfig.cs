/*
 * Asset listing everything offered for sale: episodes, standalone characters and weapon packs,
 * each as product configs carrying store IDs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config.Store
{
    [CreateAssetMenu(fileName = "New Store", menuName = "Game Config/Store/Store Config", order = 100)]
    public class StoreConfig : ConfigBase
    {
        public List<EpisodeProductConfig> EpisodesForSale;

        public List<CharacterProductConfig> StandaloneCharactersForSale;

        public List<WeaponPackProductConfig> WeaponPacksForSale;
    }
}
