/*
 * Two readers that look for the config file on disk relative to fixed locations. One probes a
 * hard-coded build output folder three levels above the current working directory. The other
 * probes the directory of the assembly that contains this code. Both turn any exception into a
 * plain false, so the provider moves on to the next source.
 */
using System;
using System.IO;
using System.Reflection;

namespace TriPos.Configuration.ConfigPath
{
    class TriPosConfigPathSolutionRelativeLocationReader : TriPosConfigPathReader
    {
        public TriPosConfigPathSolutionRelativeLocationReader(): this(TriPosConfigurationKeyNames.CreateWithDefaults())
        {
        }

        public TriPosConfigPathSolutionRelativeLocationReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames) : base(triPosConfigurationKeyNames)
        {
        }

        public override bool TryGetTriPosConfigPath(out string validPathResult)
        {
            validPathResult = null;

            try
            {
                // Directory.Exists and File.Exists resolve these relative segments against the
                // process's current directory, not the assembly location. The file name here is
                // fixed rather than taken from NameOfTriPosConfigFile.
                string directoryPath = "..\\..\\..\\";

                directoryPath += @"TriPos.SelfHostService\bin\Debug";
                
                string fullPath = directoryPath + @"\triPOS.config";

                
                if (DirectoryPathIsValid(directoryPath) && FilePathIsValid(fullPath))
                {
                    validPathResult = fullPath;
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }
    }

    class TriPosConfigPathRelativeLocationReader : TriPosConfigPathReader
    {
        public TriPosConfigPathRelativeLocationReader() : this(TriPosConfigurationKeyNames.CreateWithDefaults())
        {
        }

        public TriPosConfigPathRelativeLocationReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames) : base(triPosConfigurationKeyNames)
        {
        }

        public override bool TryGetTriPosConfigPath(out string validPathResult)
        {
            validPathResult = null;

            try
            {
                string directoryPath = GetAssemblyDirectory();

                string fullPath = AppendConfigFileNameToDirPath(directoryPath);

                if (DirectoryPathIsValid(directoryPath) && FilePathIsValid(fullPath))
                {
                    validPathResult = fullPath;
                    return true;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return false;
        }

        private string GetAssemblyDirectory()
        {
            // CodeBase is a file URI for this library's assembly, whose folder can differ from the
            // executable's. The URI path is percent-unescaped so that %20 becomes a space before
            // GetDirectoryName drops the file name.
            string assemblyLocation = Assembly.GetExecutingAssembly().CodeBase;

            var uriBuilder = new UriBuilder(assemblyLocation);

            string assemblyPath = Uri.UnescapeDataString(uriBuilder.Path);
                
            return Path.GetDirectoryName(assemblyPath);
        }
    }
}
