namespace GameState.Persistence.Compressors
{
    /// <summary>
    /// Config files store the value, so new members go at the end.
    /// </summary>
    public enum CompressionType
    {
        PlainText,
        LzmaAndBase64
    }
}
