/*
 * Reports whether two files differ by reading each fully as text and comparing ordinally; a
 * missing file reads as empty text, so two missing files count as unchanged.
 */
namespace Welsavo.TriPos.BinTable.Logic;

using Contracts.Interfaces;
using System;
using System.IO;

public class BinFileComparison : IBinFileComparison
{
    public bool IsFileChanged(string rootFilepath, string newfilepath)
    {
        var sourceFileText = ReadAllFileText(rootFilepath);

        var newFileText = ReadAllFileText(newfilepath);

        // Ordinal comparison treats any difference in character case or code value as a change.
        return !sourceFileText.Equals(newFileText, StringComparison.Ordinal);
    }

    private string ReadAllFileText(string fileName)
    {
        if (!File.Exists(fileName))
        {
            return string.Empty;
        }

        return File.ReadAllText(fileName);
    }
}
