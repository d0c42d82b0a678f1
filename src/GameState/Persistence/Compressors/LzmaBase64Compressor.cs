/*
 * Encodes save text by turning it into UTF-16 bytes, compressing those with LZMA using a
 * one-megabyte dictionary, and wrapping the result as Base64 so it can be stored as a string.
 * Decompress runs the same steps in reverse.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Compressors
{
    public class LzmaBase64Compressor : ICompressor
    {
        public CompressionType Type
        {
            get { return CompressionType.LzmaAndBase64; }
        }

        public string Compress(string input)
        {
            // Encoding.Unicode is UTF-16 little-endian. Decompress must use the same encoding or
            // the text comes back garbled.
            var rawBytes = System.Text.Encoding.Unicode.GetBytes(input);

            var compressedBytes =
                LZMAtools.CompressByteArrayToLZMAByteArray(rawBytes, LZMAtools.LZMADictionarySize.ONE_MEGABYTE);
            var base64CompressedInput = Convert.ToBase64String(compressedBytes);
            return base64CompressedInput;
        }

        public string Decompress(string compressedInput)
        {
            var compressedWithLzmaBytes = Convert.FromBase64String(compressedInput);

            var rawBytes = LZMAtools.DecompressLZMAByteArrayToByteArray(compressedWithLzmaBytes);
            var decompressed = System.Text.Encoding.Unicode.GetString(rawBytes);
            return decompressed;
        }
    }
}
