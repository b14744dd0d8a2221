using System.IO;
using System.Xml.Serialization;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Utilities
{
    /// <summary>
    /// The Xml File Object Serializer class.
    /// </summary>
    public class XmlFileObjectSerializer : IFileObjectSerializer
    {
        /// <summary>
        /// Serialize an object on the path given.
        /// </summary>
        /// <typeparam name="T">Type of object.</typeparam>
        /// <param name="path">The file path where object will be serialized.</param>
        /// <param name="objectToSerialize">Object to serialize.</param>
        public void Serialize<T>(string path, T objectToSerialize)
        {
            // File.Create overwrites any existing file at the path.
            using var stream = File.Create(path);
            // A new XmlSerializer is built on each call; T must be a public type with a
            // parameterless constructor.
            var serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stream, objectToSerialize);
        }

        /// <summary>
        /// Deserialize an object from file path given.
        /// </summary>
        /// <typeparam name="T">Type of object.</typeparam>
        /// <param name="path">The file path where object was previously saved.</param>
        /// <returns>Deserialized object.</returns>
        public T Deserialize<T>(string path)
        {
            using var stream = File.OpenRead(path);
            var serializer = new XmlSerializer(typeof(T));
            // The cast throws if the root element in the file does not match T.
            return (T)serializer.Deserialize(stream);
        }
    }
}
