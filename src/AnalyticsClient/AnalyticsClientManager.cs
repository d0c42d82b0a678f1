/*
 * Turns game events into an event name and a dictionary of named parameters, then hands each one
 * to every registered IAnalyticsClient. Each public method fixes the event name and the parameter
 * keys and calls Send with names and values taking turns. Send pairs them into a new dictionary
 * and passes that same dictionary object to each client, in the order the clients were added.
 * Clients must be added through AddClient before events are raised, because an event raised with
 * no clients goes nowhere. AssignPlayerGroup is the only method that keeps state outside the
 * instance, in PlayerPrefs.
 */
using System.Collections.Generic;
using GameState.UIModels;
using UnityEngine;

namespace AnalyticsClient
{
    /// <summary>
    /// Turns each game event into a name and parameters and passes it to every client added.
    /// </summary>
    public class AnalyticsClientManager
    {
        /// <summary>
        /// Members go out as their names through ToString, so renaming a member changes the
        /// interaction value the clients receive.
        /// </summary>
        public enum MenuInteractionType
        {
            MenuOpened,
            MenuClosed,
            Hud_Restart,
            Hud_Rewind,
            MotherHelp_SkipLevel,
            MotherHelp_GetHint,
            MotherHelp_GetSolution,
            CharacterSelect_MaskToggle,
            WeaponSelect_TradeItemAdded,
            WeaponSelect_TradeItemRemoved,
            WeaponSelect_WeaponEquipped,
            RewardReveal_Equip,
            RewardReveal_Ok,
            RewardReveal_OkAll,
            BonusGame_Hit,
            BonusGame_Miss,
            MurderMarathon_Streak,
            DailyDeath_StreakComplete,
            DailyDeath_StreakRewareded,
            Cinematic_Skipped
        }

        /// <summary>
        /// Sent by name through ToString, as AdInteractionType is.
        /// </summary>
        public enum AdType
        {
            PuzzleHelp
        }

        public enum AdInteractionType
        {
            NotReady
        }

        /// <summary>
        /// PlayerPrefs key that holds the chosen group, so that later runs reuse the same group.
        /// </summary>
        private const string PlayerGroupKey = "analytics_player_group";
        /// <summary>
        /// Groups run from 1 to this value inclusive. Random.Range with int bounds leaves out its
        /// upper bound, hence the + 1 in AssignPlayerGroup.
        /// </summary>
        private const int NumPlayerGroups = 2;

        /// <summary>
        /// Filled only by AddClient, with no duplicate check, so a client added twice receives
        /// every event twice.
        /// </summary>
        private readonly List<IAnalyticsClient> _clients = new List<IAnalyticsClient>();

        public void AddClient(IAnalyticsClient client)
        {
            _clients.Add(client);
        }

        /// <summary>
        /// Puts the player in a group from 1 to NumPlayerGroups, picked at random on the first run and
        /// kept after that, and reports it.
        /// </summary>
        public int AssignPlayerGroup()
        {
            if (!PlayerPrefs.HasKey(PlayerGroupKey))
            {
                // With NumPlayerGroups 2 this is Random.Range(1, 3), which returns 1 or 2.
                PlayerPrefs.SetInt(PlayerGroupKey, Random.Range(1, NumPlayerGroups + 1));
                // Written to disk at once, so the chosen group is stored even if the app ends
                // before Unity saves PlayerPrefs at quit.
                PlayerPrefs.Save();
            }

            // The stored value is read back on every call, so a group chosen on an earlier run is
            // reported even if NumPlayerGroups has changed since.
            var group = PlayerPrefs.GetInt(PlayerGroupKey);
            Send("PlayerGroup", "group", group);
            return group;
        }

        public void MenuInteraction(string screen, MenuInteractionType interaction, string detail = null)
        {
            // detail is null by default and is still added, so clients receive a detail key whose
            // value is null.
            Send("MenuInteraction", "screen", screen, "interaction", interaction.ToString(), "detail", detail);
        }

        public void AdInteraction(AdType adType, AdInteractionType interaction)
        {
            Send("AdInteraction", "adType", adType.ToString(), "interaction", interaction.ToString());
        }

        public void InitialGoreChoice(bool goreOn)
        {
            Send("InitialGoreChoice", "goreOn", goreOn);
        }

        /// <summary>
        /// Reads episode.ID, so a null model throws before any client is called. The same holds for
        /// the other methods that take UI models.
        /// </summary>
        public void EpisodeSelect_ViewedEpisode(EpisodeUIModel episode)
        {
            Send("EpisodeSelect_ViewedEpisode", "episode", episode.ID);
        }

        public void CharacterSelect_ViewCharacter(CharacterUIModel character)
        {
            Send("CharacterSelect_ViewCharacter", "character", character.ID);
        }

        public void LevelStarted(int episodeNumber, int levelNumber, int timesPlayed, string characterID, string weaponID,
            int uniqueWeaponsOwned, int totalWeaponQuantity)
        {
            // The keys are fixed here and need not match the parameter names: uniqueWeaponsOwned
            // goes out as uniqueWeapons.
            Send("LevelStarted", "episode", episodeNumber, "level", levelNumber, "timesPlayed", timesPlayed,
                "character", characterID, "weapon", weaponID, "uniqueWeapons", uniqueWeaponsOwned, "totalWeapons", totalWeaponQuantity);
        }

        public void LevelFinished(int episodeNumber, int levelNumber, bool won, bool skipped, bool quit, int solveTime,
            bool usedHint, int rewindCount, int numRestarts, int timesWon, int timesSkipped, string weaponID)
        {
            // rewindCount and numRestarts go out as rewinds and restarts, the same keys
            // DailyLevelFinished uses.
            Send("LevelFinished", "episode", episodeNumber, "level", levelNumber, "won", won, "skipped", skipped, "quit", quit,
                "solveTime", solveTime, "usedHint", usedHint, "rewinds", rewindCount, "restarts", numRestarts,
                "timesWon", timesWon, "timesSkipped", timesSkipped, "weapon", weaponID);
        }

        public void DailyLevelStarted(int year, int month, int day, int streak, string weaponID,
            int uniqueWeaponsOwned, int totalWeaponQuantity)
        {
            // The three date parts go out as one padded string: year 12, month 3, day 7 gives
            // 0012-03-07.
            Send("DailyLevelStarted", "date", FormatDate(year, month, day), "streak", streak, "weapon", weaponID,
                "uniqueWeapons", uniqueWeaponsOwned, "totalWeapons", totalWeaponQuantity);
        }

        public void DailyLevelFinished(int year, int month, int day, int streak, bool won, bool skipped, bool quit,
            int solveTime, bool usedHint, int rewindCount, int numRestarts, string weaponID)
        {
            Send("DailyLevelFinished", "date", FormatDate(year, month, day), "streak", streak, "won", won, "skipped", skipped,
                "quit", quit, "solveTime", solveTime, "usedHint", usedHint, "rewinds", rewindCount, "restarts", numRestarts,
                "weapon", weaponID);
        }

        public void EpisodeFinished(int episodeNumber, int levelsWon, int levelsNotWon)
        {
            Send("EpisodeFinished", "episode", episodeNumber, "levelsWon", levelsWon, "levelsNotWon", levelsNotWon);
        }

        public void BloodlustLevelUp(int rank, int tier1Unlocked, int tier2Unlocked, int tier3Unlocked,
            int tier1Quantity, int tier2Quantity, int tier3Quantity)
        {
            Send("BloodlustLevelUp", "rank", rank, "tier1Unlocked", tier1Unlocked, "tier2Unlocked", tier2Unlocked,
                "tier3Unlocked", tier3Unlocked, "tier1Quantity", tier1Quantity, "tier2Quantity", tier2Quantity,
                "tier3Quantity", tier3Quantity);
        }

        public void PlayedMurderMarathon(int kills, int currencyAdded)
        {
            Send("PlayedMurderMarathon", "kills", kills, "currencyAdded", currencyAdded);
        }

        public void WeaponSelect_TradeComplete(WeaponUIModel weapon1, WeaponUIModel weapon2, WeaponUIModel weapon3, WeaponUIModel reward)
        {
            Send("WeaponSelect_TradeComplete", "weapon1", weapon1.ID, "weapon2", weapon2.ID, "weapon3", weapon3.ID, "reward", reward.ID);
        }

        public void BoughtEpisode(int episodeNumber, int episodesUnlocked, int episodesPurchased)
        {
            Send("BoughtEpisode", "episode", episodeNumber, "episodesUnlocked", episodesUnlocked, "episodesPurchased", episodesPurchased);
        }

        public void BoughtCharacter(string characterID, int charactersUnlocked, int charactersPurchased)
        {
            Send("BoughtCharacter", "character", characterID, "charactersUnlocked", charactersUnlocked,
                "charactersPurchased", charactersPurchased);
        }

        public void BoughtWeaponPack(string sku, string price, int packSize, int timesPurchased, string episodeID, string levelID,
            int uniqueWeaponsOwned, int totalWeaponQuantity, int secondsPlayed)
        {
            // price is passed on as the given string, not as a number.
            Send("BoughtWeaponPack", "sku", sku, "price", price, "packSize", packSize, "timesPurchased", timesPurchased,
                "episode", episodeID, "level", levelID, "uniqueWeapons", uniqueWeaponsOwned, "totalWeapons", totalWeaponQuantity,
                "secondsPlayed", secondsPlayed);
        }

        private static string FormatDate(int year, int month, int day)
        {
            return string.Format("{0:0000}-{1:00}-{2:00}", year, month, day);
        }

        /// <summary>
        /// Takes the parameters as name, value pairs.
        /// </summary>
        private void Send(string eventName, params object[] namesAndValues)
        {
            var parameters = new Dictionary<string, object>();
            // Names sit at even indexes and values follow them. The i + 1 < Length test drops an
            // odd value left at the end, and a repeated name keeps its last value because the
            // indexer overwrites. A name that is not a string throws InvalidCastException.
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                parameters[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }

            // Every client gets the same dictionary instance, so a client that changes it also
            // changes what the clients after it see.
            foreach (var client in _clients)
            {
                client.SendEvent(eventName, parameters);
            }
        }
    }
}
