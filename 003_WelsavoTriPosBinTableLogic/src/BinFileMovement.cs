/*
 * Takes a downloaded file and its ".tri" signature from rootPath/Staging and installs them in
 * rootPath when they pass validation. An optional comparer first checks the staged signature
 * against the one currently in rootPath, and when nothing has changed it empties Staging and
 * throws. On a valid file, the current root pair is moved into Archive and the staged pair is
 * moved up into rootPath. On an invalid file, the staged pair goes to Error under time-stamped
 * names and a validation exception carries the messages. The helper steps share only the folder
 * layout built from rootPath.
 */
namespace Welsavo.TriPos.BinTable.Logic;

using System;
using System.IO;
using System.Threading.Tasks;
using Contracts.Interfaces;
using Exceptions;
using Validation.Contracts.Logic;

public class BinFileMovement : IBinFileMovement
{
    #region fields

    /// <summary>
    /// May be null; then the unchanged-signature check is skipped and every staged file goes
    /// straight to validation.
    /// </summary>
    public readonly IBinFileComparison _binFileComparison;

    #endregion fields

    public BinFileMovement(IBinFileComparison binFileComparison = default)
    {
        _binFileComparison = binFileComparison;
    }

    #region interface implements

    public async Task ValidateAndMoveAsync(string rootPath, string fileName)
    {
        var stagingPath = Path.Combine(rootPath, "Staging");
        var errorFolderPath = Path.Combine(rootPath, "Error");
        var archivePath = Path.Combine(rootPath, "Archive");
        // "hh" is the 12-hour field with no AM/PM marker, so the suffix only separates files moved
        // at different clock readings within one 12-hour cycle.
        string timeAppender = DateTime.Now.ToString("_dd_MM_yyyy_hh_mm_ss");

        // Only the name and extension are taken from this path. For example, "bins.gz" gives
        // "bins" and ".gz", which become "bins" + suffix + ".gz", and the signature becomes that
        // name plus ".tri".
        var onlyFilename = Path.GetFileNameWithoutExtension(Path.Combine(rootPath, stagingPath, fileName));
        var extensionFilename = Path.GetExtension(Path.Combine(rootPath, stagingPath, fileName));
        string fileNameWithTimeAppender = onlyFilename + timeAppender + extensionFilename;

        var signatureFileNameWithTimeAppender = onlyFilename
                                                + timeAppender
                                                + extensionFilename
                                                + ".tri";

        var signatureFileName = fileName + ".tri";

        // The staged file and its signature are both checked for presence before any comparison or
        // validation touches them.
        if (!File.Exists(Path.Combine(stagingPath, fileName)))
        {
            Guard.ThrowIfFileNotFound(stagingPath, fileName);
        }

        if (!File.Exists(Path.Combine(stagingPath, signatureFileName)))
        {
            Guard.ThrowIfFileNotFound(stagingPath, signatureFileName);
        }

        // Compares rootPath's installed signature with the staged one. Because a missing file
        // reads as empty, a first install with no root signature counts as changed unless the
        // staged signature is empty too.
        if (!(_binFileComparison is null) && !_binFileComparison.IsFileChanged(Path.Combine(rootPath, signatureFileName), Path.Combine(stagingPath, signatureFileName)))
        {
            CleanUpFolder(stagingPath);
            throw new BinFileComparisonException("No change in BIN file");
        }

        // Validation runs against the staged copies, so nothing in rootPath or Archive moves until
        // the file has passed.
        var binFileValidationResult = await BinTableFileValidator.ValidateAsync(stagingPath, fileName).ConfigureAwait(false);

        if (binFileValidationResult.IsFileValid)
        {
            // The old archive copy is deleted before the root pair is moved in, because File.Move
            // fails when the target already exists; reversing these two calls would make the
            // archive move throw.
            ClearArchive(fileName, signatureFileName, rootPath, archivePath);

            UpdateArchive(fileName, signatureFileName, rootPath, archivePath);

            // Runs last, once rootPath has been emptied of the old pair, so the staged files can
            // take their names.
            UnStageFiles(rootPath, fileName, signatureFileName);
        }
        else
        {
            // move files to error
            MoveTo(Path.Combine(stagingPath, fileName), errorFolderPath, fileNameWithTimeAppender);

            MoveTo(Path.Combine(stagingPath, signatureFileName), errorFolderPath, signatureFileNameWithTimeAppender);

            // Thrown after the move, so Staging is already empty of this pair when the caller sees
            // the failure.
            throw new BinFileValidationException(binFileValidationResult.Messages);
        }
    }

    /// <summary>
    /// Moves each staged file into rootPath under its own name; a file missing from Staging is
    /// skipped.
    /// </summary>
    private void UnStageFiles(string rootPath, string fileName, string signatureFileName)
    {
        if (File.Exists(Path.Combine(rootPath, "Staging", fileName)))
        {
            MoveTo(Path.Combine(rootPath, "Staging", fileName), rootPath, fileName);
        }

        if (File.Exists(Path.Combine(rootPath, "Staging", signatureFileName)))
        {
            MoveTo(Path.Combine(rootPath, "Staging", signatureFileName), rootPath, signatureFileName);
        }
    }

    /// <summary>
    /// Moves the installed pair from rootPath into Archive, skipping whichever file is absent.
    /// </summary>
    private void UpdateArchive(string fileName, string signatureFileName, string rootPath, string archivePath)
    {
        // backup the files to archive
        if (File.Exists(Path.Combine(rootPath, fileName)))
        {
            MoveTo(Path.Combine(rootPath, fileName), archivePath, fileName);
        }

        if (File.Exists(Path.Combine(rootPath, signatureFileName)))
        {
            MoveTo(Path.Combine(rootPath, signatureFileName), archivePath, signatureFileName);
        }
    }

    /// <summary>
    /// Deletes an archived file only when a root file of the same name exists to replace it. This
    /// way the archive is never left empty when there is nothing to move in.
    /// </summary>
    private void ClearArchive(string fileName, string signatureFileName, string rootPath, string archivePath)
    {
        if (File.Exists(Path.Combine(archivePath, fileName))
            && File.Exists(Path.Combine(rootPath, fileName)))
        {
            File.Delete(Path.Combine(archivePath, fileName));
        }

        if (File.Exists(Path.Combine(archivePath, signatureFileName))
            && File.Exists(Path.Combine(rootPath, signatureFileName)))
        {
            File.Delete(Path.Combine(archivePath, signatureFileName));
        }
    }

    /// <summary>
    /// Creates the destination folder on demand; File.Move then fails if a file of the same name is
    /// already there.
    /// </summary>
    private static void MoveTo(string sourceFilePath, string destinationPath, string fileName)
    {
        if (!File.Exists(sourceFilePath))
        {
            Guard.ThrowIfFileNotFound(sourceFilePath, fileName);
        }

        // Check destination directory exists or not
        if (!Directory.Exists(destinationPath))
        {
            Directory.CreateDirectory(destinationPath);
        }

        File.Move(sourceFilePath, Path.Combine(destinationPath, fileName));
    }

    /// <summary>
    /// Deletes only the top-level files, leaving subfolders in place. Returns false on an
    /// IOException, which includes a missing folder; in that case files deleted before the error
    /// stay deleted. Other exception types propagate.
    /// </summary>
    public bool CleanUpFolder(string path)
    {
        try
        {
            var files = Directory.GetFiles(path);
            foreach (var f in files)
            {
                File.Delete(f);
            }
        }
        catch (IOException)
        {
            return false;
        }

        return true;
    }

    #endregion interface implements
}
