/*
 * Passes text through unchanged in both directions, so the stored form is exactly the input
 * string.
 */
namespace GameState.Persistence.Compressors
{
    // no compression, use existing
    // save game structure
    public class PlainTextCompressor : ICompressor
    {
        public CompressionType Type
        {
            get { return CompressionType.PlainText; }
        }

        public string Compress(string input)
        {
            return input;
        }

        public string Decompress(string compressedInput)
        {
            return compressedInput;
        }
    }
}
