/*
 * Output formats for printing; NA is 0 and the default.
 */
namespace TriPos.Shared.Common
{
    public enum PrintFormat
    {
        NA,
        Html,
        IngenicoRba
    }
}
