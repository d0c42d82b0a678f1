/*
 * Writes the save string to a file and reports the outcome through SaveSucceeded or SaveFailed.
 * When overridePath is set, it replaces the default location in the persistent data folder.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Local
{
    public class LocalGameSaver : SaverBase
    {
        protected override void DoSave(string filename, string data, int totalPlaySeconds)
        {
            var path =
                overridePath ??
                string.Format("{0}/{1}", UnityEngine.Application.persistentDataPath, filename);

            // Any IO exception becomes SaveFailed instead of propagating.
            try
            {
                System.IO.File.WriteAllText(path, data);
                SaveSucceeded();
            }
            catch (Exception)
            {
                SaveFailed();
            }
        }
    }
}
