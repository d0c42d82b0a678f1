/// <summary>
/// Serializable frame-rate options; fps30 is zero, auto one, fps60 two.
/// </summary>
[System.Serializable]
public enum FpsSettings
{
    fps30,
    auto,
    fps60,
    fpsa_billion
}
