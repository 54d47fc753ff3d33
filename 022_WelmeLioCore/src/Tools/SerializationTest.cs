/*
 * Round-trips objects through BinaryFormatter and a MemoryStream, producing a separate copy of the
 * object graph; the object and everything it references must be serializable, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace WelmeLio.Core.Tools
{
    public static class SerializationTest
    {
        public static MemoryStream SerializeBinary(object request)
        {
            var bf = new BinaryFormatter();
            var memStream = new MemoryStream();
            bf.Serialize(memStream, request);

            return memStream;
        }

        public static object DeSerializeBinary(MemoryStream memStream)
        {
            // Serialize leaves the stream positioned at its end, so it must be rewound before
            // reading.
            memStream.Position = 0;
            var bf = new BinaryFormatter();
            var copy = bf.Deserialize(memStream);
            memStream.Close();

            return copy;
        }

        public static object SerializeDeSerializeBinary(object request)
        {
            return DeSerializeBinary(SerializeBinary(request));
        }
    }
}
