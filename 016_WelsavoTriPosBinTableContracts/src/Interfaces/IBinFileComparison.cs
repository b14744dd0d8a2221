/*
 * Contract for deciding whether the file at one path differs from another.
 */
namespace Welsavo.TriPos.BinTable.Contracts.Interfaces
{
    public interface IBinFileComparison
    {
        bool IsFileChanged(string rootFilepath, string newfilepath);
    }
}
