/*
 * Maps a CompressionType to a new compressor instance, so callers choose the save encoding from
 * configuration. A value without a case throws rather than falling back to a default.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Compressors
{
    public class CompressorFactory
    {
        public ICompressor NewCompressor(CompressionType compressionType)
        {
            switch (compressionType)
            {
                case CompressionType.PlainText:
                    return new PlainTextCompressor();
                case CompressionType.LzmaAndBase64:
                    return new LzmaBase64Compressor();
                default:
                    throw new Exception("Unhandled compression type: " + compressionType);
            }
        }
    }
}
