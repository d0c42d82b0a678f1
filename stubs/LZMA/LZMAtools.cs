// Stand-in for the LZMA plugin's LZMAtools: real LZMA through SharpCompress, in a small self-describing format
// (5 bytes of coder properties, the uncompressed length as 8 bytes little-endian, then the compressed data).
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

public static class LZMAtools
{
    public enum LZMADictionarySize
    {
        ONE_MEGABYTE = 1 << 20,
    }

    public static byte[] CompressByteArrayToLZMAByteArray(byte[] input, LZMADictionarySize dictionarySize)
    {
        using (var output = new MemoryStream())
        {
            var properties = new LzmaEncoderProperties(false, (int)dictionarySize);
            using (var lzma = new LzmaStream(properties, false, output))
            {
                output.Write(lzma.Properties, 0, lzma.Properties.Length);
                output.Write(BitConverter.GetBytes((long)input.Length), 0, 8);
                lzma.Write(input, 0, input.Length);
            }
            return output.ToArray();
        }
    }

    public static byte[] DecompressLZMAByteArrayToByteArray(byte[] input)
    {
        var properties = new byte[5];
        Array.Copy(input, properties, 5);
        long length = BitConverter.ToInt64(input, 5);
        var result = new byte[length];
        using (var compressed = new MemoryStream(input, 13, input.Length - 13))
        using (var lzma = new LzmaStream(properties, compressed, input.Length - 13, length))
        {
            int read = 0;
            while (read < length)
            {
                int count = lzma.Read(result, read, (int)(length - read));
                if (count <= 0)
                {
                    throw new InvalidDataException("LZMA data ends before its length");
                }
                read += count;
            }
        }
        return result;
    }
}
