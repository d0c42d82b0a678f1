namespace GameState.Persistence.Cloud
{
    public enum CloudLoadState
    {
        Idle
    }

    /// <summary>
    /// Inspector choice on the mock cloud sync; None leaves the settings menu as it is.
    /// </summary>
    public enum OverrideCloudSyncSetting
    {
        None
    }
}
