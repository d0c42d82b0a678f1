/*
 * Wraps a SeriesModel and builds episode wrappers once, for non-hidden episodes only. Each episode
 * wrapper receives this series as its parent.
 */
using GameState.Models;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameState.UIModels
{
    public class SeriesUIModel : StructureUIModelBase
    {

        public SeriesUIModel(GameUIModel game, SeriesModel model) : base(model)
        {
            this.Game = game;

            // Hidden episodes get no wrapper, so GameUIModel's episode and level lists never
            // contain them.
            this.Episodes = model.Episodes
                .Where(e => !e.IsHidden)
                .Select(e => new EpisodeUIModel(this, e))
                .ToArray();
        }

        public GameUIModel Game { get; private set; }

        public EpisodeUIModel[] Episodes { get; private set; }

    }
 
}
