using System.Threading.Tasks;

namespace Welsavo.TriPos.BinTable.Contracts.Interfaces
{
    /// <summary>
    /// UpdateAsync takes no arguments, so an implementation must get its paths and settings
    /// elsewhere.
    /// </summary>
    public interface IBinTableFileUpdater
    {
        /// <summary>
        /// Provides the function asynchronous update file stream.
        /// </summary>
        /// <returns>Returns a task that completes once the update is done.</returns>
        Task UpdateAsync();
    }
}
