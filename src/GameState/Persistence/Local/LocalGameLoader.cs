/*
 * Loads one save file from local disk, records the outcome in Result and Output, and then invokes
 * the completion callback. DoLoad gets the path from CreateFullPath, which uses overridePath when
 * set and otherwise joins the persistent data directory with Filename. The file's last write time
 * becomes the metadata date, and its text is deserialized into a versioned save file. The callback
 * runs on every path: missing file, success or exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Persistence.Local
{
    /// <summary>
    /// Responsible for running and/or managing the lifecycle of a *local* load operation.
    /// </summary>
    public class LocalGameLoader : LoaderBase
    {
        /// <summary>
        /// When non-null, this replaces the whole computed path, so Filename is not used.
        /// </summary>
        protected string overridePath;


        public LocalGameLoader(string filename, bool showLog = false)
            : base(filename, showLog) { }


        /// <summary>
        /// Does nothing; keepSave and deleteSaves are ignored.
        /// </summary>
        public override void ResolveConflict(
            SaveGameMetadata keepSave,
            List<SaveGameMetadata> deleteSaves
        ) { }


        protected override void DoLoad(Action loadCompleteCallback)
        {
            Log("Starting local load");
            string fullPath = CreateFullPath();

            // A missing file sets FileNotFound and still calls the callback before returning.
            if (!File.Exists(fullPath))
            {
                Result = FileOperationResult.FileNotFound;
                loadCompleteCallback();
                return;
            }

            try
            {
                DateTime lastModified = File.GetLastWriteTime(fullPath);
                string serializedData = File.ReadAllText(fullPath);

                var metadata = new SaveGameMetadata
                {
                    ID = "local",
                    LastModifiedDate = lastModified,
                    Info = string.Empty
                };

                var deserializer = new GameDataDeserializer();
                VersionedSaveFile saveFile = deserializer.DeserializeSaveGameData(serializedData);
                Output     = new LoaderOutput(metadata, saveFile);
                Result     = FileOperationResult.Success;
                // TimeLoaded is set here only, so it changes on successful loads alone.
                TimeLoaded = DateTime.Now;
            }
            catch (Exception)
            {
                // Any read or deserialization exception becomes Error, and Output is not assigned
                // on this path.
                Result = FileOperationResult.Error;
            }

            Log("Local load complete, running callback");
            loadCompleteCallback();
        }


        protected string CreateFullPath()
        {
            // For example, Filename "save.json" with no override gives the persistent data path
            // followed by "/save.json".
            return (overridePath == null) ? $"{Application.persistentDataPath}/{Filename}" : overridePath;
        }
    }
}
