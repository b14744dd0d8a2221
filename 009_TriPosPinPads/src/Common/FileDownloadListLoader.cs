/*
 * Builds the list of files to download from two JSON lists of the same name: one on disk beside
 * the executing assembly and one embedded in the assembly as a manifest resource. Each list is
 * de-duplicated by case-insensitive file name, the two are concatenated with disk items first, and
 * the result is de-duplicated again. A list that cannot be found is logged and left out, and a
 * disk file that needs it is checked through ValidateFileSignature before it is opened.
 * SerializeList writes a list back out as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Common
{
    public class FileDownloadListLoader : IFileDownloadListLoader
    {
        /// <summary>
        /// Prefix cut from manifest resource names before they are compared with a requested file
        /// name.
        /// </summary>
        private const string ResourceNamespace = "TriPos.PinPads.Resources.";
        public IList<IFileDownloadItem> LoadList<TD, TR>(string listFileName) where TD : IDiskFileDownloadItem where TR : IFileDownloadItem
        {
            // Load the on disk file
            IList<IFileDownloadItem> diskFileDownloadList = null;
            // Only FileNotFoundException is caught, which leaves the list null for
            // MergeDownloadLists to skip; any other exception from the lookup or the JSON parsing
            // propagates.
            try
            {
                diskFileDownloadList = this.LoadDiskList<TD>(listFileName);
                RemoveDuplicatesInDownloadList(diskFileDownloadList);
            }
            catch (FileNotFoundException)
            {
                Log.Trace($"Disk list '{listFileName}' not found");
            }

            // Load the embedded resource list
            IList<IFileDownloadItem> resourceFileDownloadList = null;
            try
            {
                // For this one list name the embedded list is parsed with the disk item type TD;
                // every other embedded list is parsed as TR.
                if (listFileName == "VeriFoneFormAgentXpiPinPadDownloadList.json")
                {
                    resourceFileDownloadList = this.LoadResourceList<TD>(listFileName);
                }
                else
                {
                    resourceFileDownloadList = this.LoadResourceList<TR>(listFileName);
                }
                RemoveDuplicatesInDownloadList(resourceFileDownloadList);
            }
            catch (FileNotFoundException)
            {
                Log.Trace($"Resource list '{listFileName}' not found");
            }

            // Merge the lists
            var mergedDownloadList = MergeDownloadLists(diskFileDownloadList, resourceFileDownloadList);
            Log.Trace($"List has {mergedDownloadList.Count} items after merge");

            // This pass settles clashes between the two sources; because disk items come first in
            // the merged list, the higher version wins and a disk item wins a tie with a resource
            // item of the same name.
            RemoveDuplicatesInDownloadList(mergedDownloadList);
            Log.Trace($"List has {mergedDownloadList.Count} items after duplicates removed");

            return mergedDownloadList;
        }

        public Stream FindDiskFile(string fileName)
        {
            const string DefaultSignedExtension = ".tri";
            var assembly = Assembly.GetExecutingAssembly();
            // CodeBase is a file URI, so its path is unescaped, turning %20 back into a space,
            // before FileInfo resolves the assembly's directory.
            var uriBuilder = new UriBuilder(assembly.CodeBase);
            var path = Uri.UnescapeDataString(uriBuilder.Path);
            var info = new FileInfo(path);

            var resourceFolder = "Resources";


            if (info.Directory == null)
            {
                Log.Trace("Assembly directory is null");
                throw new FileNotFoundException("Assembly directory is null");
            }
            //retrieve the exact file name
            IEnumerable<FileInfo> fileNames;
            var validateFileSignature = new ValidateFileSignature();
            // A file that needs a signature check is searched for under the Resources subfolder,
            // with files ending in .tri excluded from the matches; any other name is searched
            // directly in the assembly directory. fileName is used as a search pattern, so
            // wildcards can match several files.
            if (validateFileSignature.IsValidateFileSignatureRequire(fileName))
            {
                fileNames = info.Directory.GetFiles(System.IO.Path.Combine(resourceFolder, fileName)).Where(s => !s.Name.EndsWith(DefaultSignedExtension));

            }
            else
            {
                fileNames = info.Directory.GetFiles(fileName);
            }

            if (!fileNames.Any() && fileNames.Count() == 0)
            {
                Log.Trace("Did not find '" + fileName + "' disk file");
                throw new ResourceFileNotFoundException($"Did not find '{fileName}' disk file");
            }


            // ValidateFile receives the first match's full path, the folder name and the .tri
            // extension; a false result throws UnsupportedFileException before any stream is
            // opened.
            if (validateFileSignature.IsValidateFileSignatureRequire(fileName) && fileNames.FirstOrDefault().FullName != null)
            {
                if (!validateFileSignature.ValidateFile(fileNames.FirstOrDefault().FullName, resourceFolder, DefaultSignedExtension))
                {
                    Log.Error("Disk file is not valid.");
                    throw new UnsupportedFileException("Disk file is not valid.");
                }
            }

            Log.Trace("Found '" + fileName + "' disk file");

            // Only the first match is opened, read-only; the caller owns the stream and must
            // dispose it, as LoadDiskList does.
            var fileStream = new FileStream(fileNames.FirstOrDefault().FullName, FileMode.Open, FileAccess.Read);
            return fileStream;
        }

        /// <summary>
        ///     Finds the resource file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns></returns>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        public Stream FindResourceFile(string fileName)
        {
            var currentAssembly = Assembly.GetExecutingAssembly();

            var resourceNames = currentAssembly.GetManifestResourceNames();

            foreach (var resourceName in resourceNames)
            {
                // Names no longer than the prefix are skipped so Substring cannot throw; the first
                // ResourceNamespace.Length characters are dropped without checking what they are.
                if (resourceName.Length > ResourceNamespace.Length)
                {
                    // Trim off the prefix
                    var shortName = resourceName.Substring(ResourceNamespace.Length);

                    // Case-insensitive prefix match in manifest order: the first resource whose
                    // short name starts with fileName is returned, so a shorter fileName can match
                    // a longer resource name.
                    if (shortName.ToUpper().StartsWith(fileName.ToUpper()))
                    {
                        Log.Trace($"Found '{resourceName}' resource file");
                        return currentAssembly.GetManifestResourceStream(resourceName);
                    }
                }
            }

            Log.Trace($"Did not find '{fileName}' resource file");
            // This FileNotFoundException is the one LoadList catches for the embedded list.
            throw new FileNotFoundException(fileName);
        }

        /// <summary>
        /// Reads a JSON array of T and returns its items as IFileDownloadItem; disposing the
        /// StreamReader also closes the stream passed in.
        /// </summary>
        public IList<IFileDownloadItem> LoadList<T>(Stream stream) where T : IFileDownloadItem
        {
            using (var streamReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(streamReader))
            {
                var deserializer = new JsonSerializer();
                var downloadFiles = deserializer.Deserialize<List<T>>(jsonTextReader);
                return downloadFiles.OfType<IFileDownloadItem>().ToList();
            }
        }

        /// <summary>
        ///     Writes the specified file download list to a stream.
        /// </summary>
        /// <param name="fileDownloadList">The file download list.</param>
        /// <param name="prettyPrint">If true, format the json for human readability.</param>
        /// <param name="newLine">Allow to specify new line ending different from env default</param>
        /// <returns></returns>
        public Stream SerializeList(IList<IFileDownloadItem> fileDownloadList, bool prettyPrint = true, string newLine = "\r\n")
        {
            // A separate stream is used because disposing the StreamWriter closes
            // streamWriterStream. The copy stays open and is left positioned at its start.
            var returnStream = new MemoryStream();
            var streamWriterStream = new MemoryStream();
            using (var streamWriter = new StreamWriter(streamWriterStream))
            {
                streamWriter.NewLine = newLine;
                using (var jsonWriter = new JsonTextWriter(streamWriter))
                {
                    // The indentation width and character only take effect when Formatting is
                    // Indented.
                    jsonWriter.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                    jsonWriter.Indentation = 4;
                    jsonWriter.IndentChar = ' ';

                    var serializer = new JsonSerializer();
                    serializer.Serialize(jsonWriter, fileDownloadList);
                    // Flushing pushes the StreamWriter's buffered text into streamWriterStream;
                    // without it the copied JSON could be incomplete.
                    streamWriter.Flush();
                    streamWriterStream.Seek(0, SeekOrigin.Begin);
                    streamWriterStream.CopyTo(returnStream);
                    returnStream.Seek(0, SeekOrigin.Begin);
                }
            }
            return returnStream;
        }

        private void RemoveDuplicatesInDownloadList(IList<IFileDownloadItem> fileDownloadList)
        {
            // Compares every ordered pair and edits the list in place. On a case-insensitive name
            // match the current item is removed if the other has a higher Version or the current
            // one is a ResourceFileDownloadItem; otherwise the other is removed. Example: [disk
            // app v1, resource APP v2] drops the disk item because 2 > 1, while [disk app v2,
            // resource APP v1] drops the resource item. Among same-named ResourceFileDownloadItems
            // the last one listed survives, whatever its version.
            for (var currentItemIndex = 0; currentItemIndex < fileDownloadList.Count; currentItemIndex++)
            {
                for (var comparableItemIndex = 0; comparableItemIndex < fileDownloadList.Count; comparableItemIndex++)
                {
                    // Skip over the current item
                    if (currentItemIndex == comparableItemIndex)
                    {
                        continue;
                    }

                    // If the names match
                    if (fileDownloadList[comparableItemIndex].Name.ToUpper() == fileDownloadList[currentItemIndex].Name.ToUpper())
                    {
                        // Remove the oldest version
                        if (fileDownloadList[comparableItemIndex].Version > fileDownloadList[currentItemIndex].Version || fileDownloadList[currentItemIndex] is ResourceFileDownloadItem)
                        {
                            // The current item is the oldest version
                            fileDownloadList.RemoveAt(currentItemIndex);
                            // Stepping back and breaking restarts the outer loop at this index,
                            // which now holds the next item.
                            currentItemIndex--;
                            break;
                        }

                        // The comparable item is the oldest version
                        fileDownloadList.RemoveAt(comparableItemIndex);
                        // Stepping back keeps the item that shifted into this slot from being
                        // skipped.
                        comparableItemIndex--;
                    }
                }
            }
        }

        private IList<IFileDownloadItem> MergeDownloadLists(IList<IFileDownloadItem> fileDownloadList1, IList<IFileDownloadItem> fileDownloadList2)
        {
            var allLists = new[] { fileDownloadList1, fileDownloadList2 };
            // Null lists are dropped; the first list's items come first, which decides ties in
            // RemoveDuplicatesInDownloadList.
            return allLists.Where(list => list != null).SelectMany(list => list).ToList();
        }

        /// <summary>
        /// The disk stream is disposed after parsing; lookup and signature exceptions from
        /// FindDiskFile pass straight through.
        /// </summary>
        private IList<IFileDownloadItem> LoadDiskList<T>(string resourceName) where T : IDiskFileDownloadItem
        {
            using (var stream = this.FindDiskFile(resourceName))
            {
                var fileDownloadItems = this.LoadList<T>(stream);
                return fileDownloadItems;
            }
        }

        /// <summary>
        /// Reads only the embedded list, with no disk merge or de-duplication; a missing resource
        /// throws FileNotFoundException.
        /// </summary>
        public IList<IFileDownloadItem> LoadResourceList<T>(string resourceName) where T : IFileDownloadItem
        {
            using (var stream = this.FindResourceFile(resourceName))
            {
                var fileDownloadItems = this.LoadList<T>(stream);
                return fileDownloadItems;
            }
        }
    }
}
