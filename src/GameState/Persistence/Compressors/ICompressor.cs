namespace GameState.Persistence.Compressors
{
    /// <summary>
    /// Turns save JSON into the text stored in the save file and back.
    /// </summary>
    public interface ICompressor
    {
        CompressionType Type { get; }
        string Compress(string input);
        string Decompress(string compressedInput);
    }
}
