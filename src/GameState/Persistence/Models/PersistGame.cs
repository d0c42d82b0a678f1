/*
 * Top-level saved game record. GameConfigVersion is the field LoadGameMechanics compares to decide
 * whether the save needs upgrading.
 */
namespace GameState.Persistence.Models
{
    using System;


    [Serializable]
    public class PersistGame : PersistStructureBase
    {
        public int GameConfigVersion;
        public string CurrentCharacterID;
        public string CurrentWeaponID;
        public string LastPlayedEpisodeID;
        public int TotalSecondsPlayed;
        public int AppRatingChoice;
        public PersistBool[] Flags;
    }
}
