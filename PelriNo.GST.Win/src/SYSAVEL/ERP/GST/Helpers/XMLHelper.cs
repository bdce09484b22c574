using System.IO;
using System.Xml.Serialization;

namespace SYSAVEL.ERP.GST.Helpers
{
    /// <summary>
    /// Writes an object of T to an XML file.
    /// </summary>
    public static class XMLHelper<T>
    {
        public static void Save(T value, string fileName)
        {
            using (var writer = new StreamWriter(fileName))
                new XmlSerializer(typeof(T)).Serialize(writer, value);
        }
    }
}
