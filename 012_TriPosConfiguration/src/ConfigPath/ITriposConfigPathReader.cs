/*
 * Contract for one source that may supply an existing config file path.
 */
namespace TriPos.Configuration.ConfigPath
{
    public interface ITriposConfigPathReader
    {
        bool TryGetTriPosConfigPath(out string validPathResult);
    }
}
