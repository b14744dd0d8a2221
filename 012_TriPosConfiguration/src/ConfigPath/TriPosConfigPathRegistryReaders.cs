/*
 * Registry-based readers. The abstract base reads an install-folder value under a given key,
 * appends the config file name, and reports the path only when both the folder and the file exist.
 * The two concrete readers differ only in which key path they pass: one uses the plain Software
 * branch and the other the Wow6432Node branch.
 */
using System;
using Microsoft.Win32;

namespace TriPos.Configuration.ConfigPath
{
    public class TriPosConfigPathX64RegistryReader : TriPosConfigRegistryReader
    {
        public TriPosConfigPathX64RegistryReader() : this(TriPosConfigurationKeyNames.CreateWithDefaults())
        {
        }

        public TriPosConfigPathX64RegistryReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames) : base(triPosConfigurationKeyNames)
        {
        }

        public override bool TryGetTriPosConfigPath(out string validPathResult)
        {
            return TryGetTriPosConfigPath(out validPathResult,
                                          TriPosConfigurationKeyNames.X64RegistryPathOfTriPosConfig,
                                          TriPosConfigurationKeyNames.TriPosConfigRegistrySubKeyName);

        }
    }

    public class TriPosConfigPathX86RegistryReader : TriPosConfigRegistryReader
    {
        public TriPosConfigPathX86RegistryReader() : this(TriPosConfigurationKeyNames.CreateWithDefaults())
        {
        }

        public TriPosConfigPathX86RegistryReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames) : base(triPosConfigurationKeyNames)
        {
        }

        public override bool TryGetTriPosConfigPath(out string validPathResult)
        {
            return TryGetTriPosConfigPath(out validPathResult,
                                          TriPosConfigurationKeyNames.X86RegistryPathOfTriPosConfig,
                                          TriPosConfigurationKeyNames.TriPosConfigRegistrySubKeyName);

        }
    }

    public abstract class TriPosConfigRegistryReader : TriPosConfigPathReader
    {
        protected TriPosConfigRegistryReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames) : base(triPosConfigurationKeyNames)
        {
        }

        /// <summary>
        /// Registry.GetValue returns null when the key or the value is missing, and the as cast
        /// turns any non-string value into null too; the method is virtual so the lookup can be
        /// replaced.
        /// </summary>
        protected virtual string GetPathFromRegistry(string registryPath, string subKeyName)
        {
            return Registry.GetValue(registryPath, subKeyName, null) as string;
        }

        protected bool TryGetTriPosConfigPath(out string validPathResult, string registryPath, string registrySubKeyName)
        {
            // These argument checks sit outside the try, so blank names throw to the caller
            // instead of becoming false.
            if (string.IsNullOrWhiteSpace(registryPath)) throw new ArgumentNullException("registryPath");

            if (string.IsNullOrWhiteSpace(registrySubKeyName)) throw new ArgumentNullException("registrySubKeyName");

            validPathResult = null;

            try
            {
                // The second argument is read as a value name within the key, e.g. the default
                // InstallFolder under the manufacturer/product key.
                string installationDirectoryPath = GetPathFromRegistry(registryPath, registrySubKeyName);

                string fullPath = AppendConfigFileNameToDirPath(installationDirectoryPath);

                // For a null or empty registry value the joined path is just the bare file name.
                // The directory check fails first, so that name is never checked against the
                // current directory.
                if (DirectoryPathIsValid(installationDirectoryPath) && FilePathIsValid(fullPath))
                {
                    validPathResult = fullPath;
                    return true;
                }
            }
            catch (Exception)
            {
                //ignored
            }

            return false;
        }
    }
}
