// Stand-in for the maker's Symeza.DataAccess.Infrastructure library (XmlObjectSerializer<T>): loads an object from XML with XmlSerializer.
using System.IO;
using System.Xml.Serialization;

namespace Symeza.DataAccess.Infrastructure
{
    public static class XmlObjectSerializer<T>
    {
        public static T? Load(string path)
        {
            using var stream = File.OpenRead(path);
            return (T?)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
