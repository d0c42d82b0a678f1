/*
 * Tracks the started and completed state of one series of episodes and passes level start and end
 * notifications from its levels on to the owning game after updating itself. The first level start
 * sets the start time, and a level end either completes the series or unlocks affordable locked
 * episodes.
 */
using Config;
using GameState.Persistence.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameState.Models
{
	public class SeriesModel : StructureModelBase
	{
		public GameModel Game { get { return (GameModel)Parent; } }

		public EpisodeModel[] Episodes { get; protected set; }
		public EpisodeModel PlayCreditsEpisode { get; protected set; }

		public SeriesModel() { }

		public void LevelStarted(LevelModel levelModel)
		{
			// Each notification must come from a level whose episode belongs to this series, or it
			// throws before any state changes.
			if (levelModel.Episode.Series != this)
			{
				throw new Exception("Series was notified of start of another series's level");
			}
			if (!Started)
			{
				Started = true;
				StartDate = DateTime.Now;
			}

			Game.LevelStarted(levelModel);
		}
		public void LevelEnded(bool levelWon, bool levelSkipped, LevelModel levelModel)
		{
			if (levelModel.Episode.Series != this)
			{
				throw new Exception("Series was notified of completion of another series's level");
			}
			// Any level end that does not complete the series tries unlocking, even after
			// completion. For example, a TotalBodyCount of 50 unlocks locked episodes priced 30
			// and 50 but not one priced 60, in NumberInSet order.
			if (!Completed && Episodes.All(e => e.Completed))
			{
				Completed = true;
				CompleteDate = DateTime.Now;
			}
			else
			{
				List<EpisodeModel> episodesForUnlock = Episodes.Where(e => e.Locked && Game.TotalBodyCount >= e.Price).OrderBy(e => e.NumberInSet).ToList();
				if (episodesForUnlock.Count > 0)
				{
					episodesForUnlock.ForEach(e => e.Unlock());
				}
			}

			Game.LevelEnded(levelWon, levelSkipped, levelModel);

		}

		protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
		{
			base.Configure(config, parent, setIndex);
			var seriesConfig = (SeriesConfig)config;
			Completed = false;

			Episodes = CreateChildModels<EpisodeConfig, EpisodeModel>(this, seriesConfig.Episodes);
			// First throws if no child episode has the configured credits episode's ID.
			PlayCreditsEpisode = Episodes.First(e => e.ID == seriesConfig.PlayCreditsEpisode.InternalID);
		}

		protected override PersistStructureBase ToPersistStructureObject()
		{
			return new PersistSeries();
		}
		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			base.FromPersistableObjectImplementation(persistableObject);
		}
	}
}
