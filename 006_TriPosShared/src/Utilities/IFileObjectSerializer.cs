/*
 * Writes an object to a file path, and reads one back from a path as a given type.
 */
namespace TriPos.Shared.Utilities
{
    public interface IFileObjectSerializer
    {
        void Serialize<T>(string path, T objectToSerialize);

        T Deserialize<T>(string path);
    }
}
