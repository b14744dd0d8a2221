/*
 * Shared base for path readers. It holds the key names and supplies the existence checks and the
 * file-name joining that each concrete reader combines before it reports a path.
 */
using System;
using System.IO;

namespace TriPos.Configuration.ConfigPath
{
    public abstract class TriPosConfigPathReader : ITriposConfigPathReader
    {
        protected readonly TriPosConfigurationKeyNames TriPosConfigurationKeyNames;
        
        public abstract bool TryGetTriPosConfigPath(out string validPathResult);

        protected TriPosConfigPathReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames)
        {
            if (triPosConfigurationKeyNames == null) throw new ArgumentNullException("triPosConfigurationKeyNames");

            TriPosConfigurationKeyNames = triPosConfigurationKeyNames;
        }

        /// <summary>
        /// Virtual, so subclasses can replace the file-system checks; null, empty or whitespace
        /// input fails before Directory.Exists is reached.
        /// </summary>
        protected virtual bool DirectoryPathIsValid(string candidateDirPath)
        {
            return !string.IsNullOrWhiteSpace(candidateDirPath) && Directory.Exists(candidateDirPath);
        }

        protected virtual bool FilePathIsValid(string candidateFilePath)
        {
            return !string.IsNullOrWhiteSpace(candidateFilePath) && File.Exists(candidateFilePath);
        }

        protected string AppendConfigFileNameToDirPath(string directoryPath)
        {
            // Null or empty input gives the bare file name, e.g. null gives "triPOS.config";
            // otherwise Path.Combine joins them, e.g. "C:\App" gives "C:\App\triPOS.config".
            if (string.IsNullOrEmpty(directoryPath)) return directoryPath + TriPosConfigurationKeyNames.NameOfTriPosConfigFile;

            return Path.Combine(directoryPath, TriPosConfigurationKeyNames.NameOfTriPosConfigFile);
        }
    }
}
