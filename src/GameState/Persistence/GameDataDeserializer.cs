/*
 * Turns raw save content into a VersionedSaveFile using Unity's JsonUtility. The byte overload
 * decodes UTF-8 first and then delegates to the string overload.
 */
#region

using System.Text;
using GameState.Persistence.Models;
using UnityEngine;

#endregion

namespace GameState.Persistence
{
    public class GameDataDeserializer
    {
        public VersionedSaveFile DeserializeSaveGameData(byte[] rawData)
        {
            var json = Encoding.UTF8.GetString(rawData);
            return DeserializeSaveGameData(json);
        }

        public VersionedSaveFile DeserializeSaveGameData(string json)
        {
            // The object built is a RawVersionedSaveFile; LoadGameMechanics casts it back to that
            // type for plain-text saves.
            var saveGameData = JsonUtility.FromJson<RawVersionedSaveFile>(json);
            return saveGameData;
        }
    }
}
