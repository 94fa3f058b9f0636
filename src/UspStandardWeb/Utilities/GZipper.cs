/*
 * Round-trips text through gzip: Zip UTF-8-encodes and compresses it, and Unzip decompresses it
 * and decodes the result as UTF-8.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UspStandardWeb.Utilities
{
    public static class GZipper
    {
        public static byte[] Zip(string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                // This runs only after the inner using has disposed the GZipStream, which writes
                // the final block and the gzip footer, so reading earlier would give truncated
                // data; ToArray still works on the MemoryStream that this disposal closed.
                return output.ToArray();
            }
        }

        public static string Unzip(byte[] zipped)
        {
            using (var gzip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
