using System.Threading.Tasks;

namespace Welsavo.TriPos.BinTable.Contracts.Interfaces
{
    /// <summary>
    /// Covers both the validate-and-move step and clearing out working folders.
    /// </summary>
    public interface IBinFileMovement
    {
        /// <summary>
        /// Method Validates and Copies the given file from the given directory and Process
        /// </summary>
        /// <param name="rootPath">Root Directory, Contains Repository, Backup, Update components</param>
        /// <param name="fileName">File name of the file/BinTable </param>
        /// <returns>The 'Task' which will end once the task is done</returns>
        Task ValidateAndMoveAsync(string rootPath, string fileName);

        /// <summary>
        /// Method that Clean up given folder, Refreshes folder by deleting the components under folder 
        /// </summary>
        /// <param name="path">Given folder path</param>
        /// <returns>returns 'true' if deleted successfully 'false' on failure</returns>
        bool CleanUpFolder(string path);
    }
}
