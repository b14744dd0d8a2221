/*
 * Generic settings store that reads and updates a T at a given configuration location.
 */
namespace TriPos.Pipeline.Settings
{
    public interface ISettingsManager<T>
    {
        T GetSetting(string triPosConfigLocation);
        bool Update(T request, string triPosConfigLocation);
    }
}
