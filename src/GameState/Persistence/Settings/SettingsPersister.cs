/*
 * Stores the settings config as JSON in settings.dat under Application.persistentDataPath. Save
 * overwrites the whole file. Load returns null when the file is missing; otherwise it creates a
 * fresh config and overlays the file's JSON. Any failure in Load is rethrown wrapped, with the
 * original as the inner exception.
 */
using System;
using System.IO;
using UnityEngine;
using Config;

namespace GameState.Persistence.Settings
{
    public class SettingsPersister
    {
        public SettingsPersister()
        {
        }

        //SettingsConfig -> saved
        public void Save(SettingsConfig settingsConfig)
        {
            var saveData = JsonUtility.ToJson(settingsConfig);
            var fullPath = string.Format("{0}/settings.dat", Application.persistentDataPath);
            File.WriteAllText(fullPath, saveData);
        }

        //saved -> SettingsConfig
        public SettingsConfig Load()
        {
            try
            {
                var fullPath = string.Format("{0}/settings.dat", Application.persistentDataPath);
                if (!File.Exists(fullPath))
                {
                    return null;
                }
                var fileContents = File.ReadAllText(fullPath);

                var settingsConfig = ScriptableObject.CreateInstance<SettingsConfig>();
                // A ScriptableObject has to be created with CreateInstance and then filled by
                // FromJsonOverwrite. Fields missing from the file keep the values the new instance
                // starts with.
                JsonUtility.FromJsonOverwrite(fileContents, settingsConfig);

                return settingsConfig;
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred loading the settings file", e);
            }
        }
    }
}
