/*
 * Wraps XmlSerializer for the static type T and builds a new serializer on each call.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace WelmeLio.Core.Common;

/// <summary>
/// Xml serialization of objects to and from streams and strings through XmlSerializer.
/// </summary>
public static class XmlSerialization
{
    public static void SerializeXmlToStream<T>(T tSource, Stream stmTarget)
    {
        // The stream is written from its current position and left open for the caller.
        new XmlSerializer(typeof(T)).Serialize(stmTarget, tSource);
    }

    public static string SerializeXmlToString<T>(T tSource)
    {
        // StringWriter reports UTF-16 as its encoding, so the XML declaration in the returned
        // string names utf-16.
        using (var swTarget = new StringWriter(new StringBuilder()))
        {
            new XmlSerializer(typeof(T)).Serialize(swTarget, tSource);
            return swTarget.ToString();
        }
    }

    public static T DeserializeXmlFromString<T>(string strXml)
    {
        using (var srSource = new StringReader(strXml))
            return (T)new XmlSerializer(typeof(T)).Deserialize(srSource);
    }
}
