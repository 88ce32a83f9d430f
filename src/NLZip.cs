namespace ZalviTo;

using System;
using System.Text;
using System.IO;
using System.IO.Compression;

/// <summary>
/// 2020-05-09 class - Zip compressing/decompressing static methods
/// </summary>
public class NLZip {

    /// <summary>
    /// Packing, PackingBytes and UnPackingBytes do not read this flag.
    /// </summary>
    static public bool USE_NEW_PACKING = false;

    /// <summary>
    /// Compressing data from MemoryStream as byte[] extended by INFO_LEN (10 bytes with size of original byte array)
    /// </summary>
    static public byte[] Packing(MemoryStream ms_data) {
        if (ms_data == null) return null;
        return PackingBytes(ms_data.ToArray()); ;
    }

    /// <summary>
    /// Length of the decimal trailer holding the original size, zero-padded: 1234 bytes becomes
    /// "0000001234".
    /// </summary>
    readonly static int INFO_LEN = 10;

    /// <summary>
    /// Packing and extending by 10 chars with sizeof(originalDataBytes)
    /// </summary>
    static public byte[] PackingBytes(byte[] data) {
        MemoryStream ms = new MemoryStream();
        GZipStream zip = new GZipStream(ms, System.IO.Compression.CompressionMode.Compress);

        zip.Write(data, 0, data.Length);
        // Closing the gzip stream flushes the final block, so ms.ToArray() must come after it.
        zip.Close();
        byte[] msData = ms.ToArray();

        ms.Close();
        ms.Dispose();
        zip.Dispose();

        int len = data.Length;
        string strLen = len.ToString().PadLeft(INFO_LEN, '0');
        int p = msData.Length;
        Array.Resize(ref msData, msData.Length + INFO_LEN);

        for (int i = 0; i < strLen.Length; i++) {
            // Each digit is stored as its single-byte character code.
            msData[p + i] = (byte)strLen[i];
        }

        return msData;
    }

    /// <summary>
    /// Unpacking PackedBytes where are added 10 chars with sizeof(originalDataBytes)
    /// </summary>
    static public byte[] UnPackingBytes(byte[] packed) {
        // The trailer is the last INFO_LEN bytes; input shorter than that fails the index access.
        int p = packed.Length - INFO_LEN;
        StringBuilder sb = new StringBuilder(INFO_LEN);
        int i;
        for (i = 0; i < INFO_LEN; i++) {
            sb.Append((char)packed[p + i]);
        }

        int len = NLConvs.PInt(sb.ToString(), -1);

        // A trailer that does not parse, or a size of zero, returns null.
        if (len <= 0) return null;

        byte[] orgData = new byte[len];

        MemoryStream ms = new MemoryStream(packed);
        GZipStream zip = new GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);

        ms.Position = 0;
        // Read is repeated until the buffer is full or the stream ends.
        int got = 0, n;
        while (got < orgData.Length && (n = zip.Read(orgData, got, orgData.Length - got)) > 0) {
            got += n;
        }

        zip.Flush();
        zip.Close();
        zip.Dispose();
        ms.Close();
        ms.Dispose();
        return orgData;
    }

    /// <summary>
    /// Unpacking what Packing made (gzip data extended by INFO_LEN chars with the original size)
    /// </summary>
    static public byte[] UnPacking(MemoryStream ms_packed) {
        if (ms_packed == null) return null;
        return UnPackingBytes(ms_packed.ToArray());
    }

    /// <summary>
    /// Native storing info in bytes
    /// </summary>
    public static byte[] DecompressNativeGZ(byte[] data) {
        MemoryStream memStrData = new MemoryStream(data);
        memStrData.Position = 0;
        GZipStream gzip = new GZipStream(memStrData, CompressionMode.Decompress);
        // The input length is used only as the chunk size; the loop copies any output length.
        byte[] bytesData = new byte[memStrData.Length];
        int numBytesData = 0;
        MemoryStream temp = new MemoryStream();

        while ((numBytesData = gzip.Read(bytesData, 0, bytesData.Length)) != 0) {
            temp.Write(bytesData, 0, numBytesData);
        }

        data = temp.ToArray();
        temp.Dispose();
        gzip.Close();
        gzip.Dispose();
        memStrData.Close();
        memStrData.Dispose();

        return data;
    }

    /// <summary>
    /// Plain gzip output with no size trailer; pair it with DecompressNativeGZ, not UnPackingBytes.
    /// </summary>
    public static byte[] CompressNativeGZ(byte[] data) {
        MemoryStream msData = new MemoryStream();
        GZipStream zip = new GZipStream(msData, System.IO.Compression.CompressionMode.Compress);
        zip.Write(data, 0, data.Length);

        zip.Close();
        byte[] output = msData.ToArray();

        msData.Close();
        msData.Dispose();
        zip.Dispose();
        return output;
    }
}
