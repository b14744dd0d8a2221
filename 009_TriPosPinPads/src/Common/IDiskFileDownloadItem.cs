/*
 * Extends a file download item with a settable disk Path.
 */
namespace TriPos.PinPads.Common
{
    public interface IDiskFileDownloadItem : IFileDownloadItem
    {
        string Path { get; set; }
    }
}
