/*
 * Adds a package name and a download type to a file download item. Json.NET writes the type as its
 * name rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TriPos.PinPads.Common;

namespace TriPos.PinPads.VeriFone
{
    public interface IVeriFoneFormAgentFileDownloadItem : IFileDownloadItem
    {
        string Package { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        VeriFoneFormAgentFileDownloadItemType Type { get; set; }
    }
}
