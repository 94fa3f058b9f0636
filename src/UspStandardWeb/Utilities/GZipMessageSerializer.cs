/*
 * Converts objects to and from Base64 text of GZipper-compressed payloads. SerializeAndZip
 * serializes to JSON, compresses and encodes, while Unzip only decodes and decompresses, returning
 * the text without deserializing it.
 */
using System;
using System.IO.Compression;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace UspStandardWeb.Utilities
{
    public static class GZipMessageSerializer
    {
        public static string Unzip(string zippedMessage)
        {
            var zippedData = Convert.FromBase64String(zippedMessage);
            return GZipper.Unzip(zippedData);
        }

        public static string SerializeAndZip<T>(T objectDto)
        {
            // A string argument is compressed as is rather than JSON-quoted; the check uses T, so
            // a string passed as object is still serialized.
            var stringPayload = typeof(T) == typeof(string) ? (objectDto as string) : JsonConvert.SerializeObject(objectDto);            
            return Convert.ToBase64String(GZipper.Zip(stringPayload));
        }
    }
}
