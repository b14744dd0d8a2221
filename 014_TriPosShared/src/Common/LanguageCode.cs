/*
 * Supported languages; English is 0 and so the default.
 */
namespace TriPos.Shared.Common
{
    public enum LanguageCode
    {
        English,
        French,
        Spanish
    }
}
