/*
 * Deserializes a value of type T from an XML stream with XmlSerializer, disposing the reader it
 * creates but leaving the stream open.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{

  public static class XmlUtils
  {
    public static T ReadFromXmlStream<T>(Stream stream)
    {
      T result;
      result = default(T);
      using (XmlReader reader = XmlReader.Create(stream))
      {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        result = ((T)(serializer.Deserialize(reader)));
      }
      return result;
    }
  }
}
