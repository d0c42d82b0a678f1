/*
 * Base for loaders that fetch a save from the cloud. It starts in the Idle state, and SetOutput
 * turns downloaded bytes into loader output with a success or error result.
 */
using GameState.Persistence.Models;
using System;

namespace GameState.Persistence.Cloud
{
    public abstract class CloudLoaderBase : LoaderBase
    {
        #region Properties

        public CloudLoadState State { get; protected set; }

        #endregion
        protected Action _loadCompleteCallback;

        public CloudLoaderBase(string filename, bool showLog = false) : base(filename, showLog)
        {
            this.State = CloudLoadState.Idle;
        }

        protected void SetOutput(SaveGameMetadata saveGameMetadata, byte[] rawData)
        {
            try
            {
                // Any exception from deserializing or building the output only sets Result to
                // Error. Output and TimeLoaded are left as they were, and the time is set only
                // after the output succeeds.
                var deserializer = new GameDataDeserializer();
                var versionedSaveFile = deserializer.DeserializeSaveGameData(rawData);
                this.Output = new LoaderOutput(saveGameMetadata, versionedSaveFile);
                this.Result = FileOperationResult.Success;
                this.TimeLoaded = DateTime.Now;
            }
            catch (Exception)
            {
                this.Result = FileOperationResult.Error;
            }
        }
    }
}
