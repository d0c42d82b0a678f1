/*
 * Asset grouping a series' episodes in order, with one extra episode used for the credits play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName="New Series", menuName="Game Config/Series Config", order = 3)]
    public class SeriesConfig : ConfigBase
    {
        public List<EpisodeConfig> Episodes;

        public EpisodeConfig PlayCreditsEpisode;
    }
}
