/*
 * Groups achievement assets by category and flattens them into one array. GetAllAchievements
 * concatenates the lists in a fixed order, with the single AllWeapons entry placed between
 * WeaponCounts and Unique.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "New Achievement List", menuName = "Game Config/Achievement List", order = 100)]
    public class AchievementsConfig : ScriptableObject
    {
        public List<Achievement> EpisodeCompleteds;

        public List<Achievement> BodyCounts;

        public List<Achievement> BloodLustRanks;

        public List<Achievement> GrindSessionScores;

        public List<Achievement> GrindTotalScores;

        public List<Achievement> WeaponCounts;

        public Achievement AllWeapons;

        public List<Achievement> Unique;

        public Achievement[] GetAllAchievements()
        {
            List<Achievement> returnMe = new List<Achievement>();
            // AddRange throws if any of these list fields is null, so every list must be assigned
            // in the asset.
            returnMe.AddRange(EpisodeCompleteds);
            returnMe.AddRange(BodyCounts);
            returnMe.AddRange(BloodLustRanks);
            returnMe.AddRange(GrindSessionScores);
            returnMe.AddRange(GrindTotalScores);
            returnMe.AddRange(WeaponCounts);
            // AllWeapons is added as one element even when unassigned, so the array can then hold
            // a null entry.
            returnMe.Add(AllWeapons);
            returnMe.AddRange(Unique);

            return returnMe.ToArray();
        }
    }
}
