/*
 * Immutable bundle of the names used to locate the config file: registry key paths, the registry
 * value name, the appSettings key and the file name. Readers and the not-found exception each get
 * one, usually through CreateWithDefaults, which builds a new instance on every call.
 */
using System;

namespace TriPos.Configuration.ConfigPath
{

    public class TriPosConfigurationKeyNames
    {
        #region Properties

        /// <summary>
        /// Like every property here it is set only in the constructor, so an instance never changes
        /// after validation.
        /// </summary>
        public string X86RegistryPathOfTriPosConfig { get; private set; }

        /// <summary>
        /// Example: "HKEY_LOCAL_MACHINE\Software" with manufacturer "Gallaria" gives
        /// "HKEY_LOCAL_MACHINE\Software\Gallaria".
        /// </summary>
        public string X86FullRegistryPathOfTriPosConfig
        {
            get { return String.Format(@"{0}\{1}", X86RegistryPathOfTriPosConfig, Manufacturer); }
        }

        /// <summary>
        /// Built from the second base key, which the defaults point at the Wow6432Node branch; the
        /// x64 registry reader opens this key.
        /// </summary>
        public string X64RegistryPathOfTriPosConfig { get; private set; }

        /// <summary>
        /// Used in the not-found exception message. Like its x86 counterpart it stops at the
        /// manufacturer, one level above the key the reader opens.
        /// </summary>
        public string X64FullRegistryPathOfTriPosConfig
        {
            get { return String.Format(@"{0}\{1}", X64RegistryPathOfTriPosConfig, Manufacturer); }
        }

        public string Manufacturer { get; private set; }

        public string ProductName { get; private set; }

        /// <summary>
        /// Passed to Registry.GetValue as the value name read inside the product key; the default
        /// is InstallFolder.
        /// </summary>
        public string TriPosConfigRegistrySubKeyName { get; private set; }

        /// <summary>
        /// Key that the application-config reader looks up in appSettings; the default is
        /// triPosConfig.
        /// </summary>
        public string ApplicationConfigurationKeyForTriPosConfig { get; private set; }

        /// <summary>
        /// Appended by AppendConfigFileNameToDirPath to directories taken from the assembly folder
        /// and from the registry.
        /// </summary>
        public string NameOfTriPosConfigFile { get; private set; }

        #endregion

        #region Public methods

        public static TriPosConfigurationKeyNames CreateWithDefaults()
        {
            // The first base key is the native Software branch and the second is the Wow6432Node
            // branch, matching the x86 and x64 parameter order of the constructor.
            return new TriPosConfigurationKeyNames(@"HKEY_LOCAL_MACHINE\Software", 
                                                        @"HKEY_LOCAL_MACHINE\Software\Wow6432Node",
                                                        "Gallaria", 
                                                        "triPOS", 
                                                        "InstallFolder",
                                                        "triPosConfig", 
                                                        "triPOS.config");
        }

        #endregion

        #region Constructors

        public TriPosConfigurationKeyNames(string x86RegBaseKey, 
                                           string x64RegBaseKey, 
                                            string manufacturer, 
                                            string productName, 
                                            string registrySubKeyName, 
                                            string applicationConfigKey,
                                            string nameOfTriPosConfigFile)
        {
            #region Parameter validation

            // Every argument must be non-blank. Whitespace-only values also raise
            // ArgumentNullException, so no property can end up empty.
            if (string.IsNullOrWhiteSpace(x86RegBaseKey)) throw new ArgumentNullException("x86RegBaseKey");

            if (string.IsNullOrWhiteSpace(x64RegBaseKey)) throw new ArgumentNullException("x64RegBaseKey");

            if (string.IsNullOrWhiteSpace(manufacturer)) throw new ArgumentNullException("manufacturer");

            if (string.IsNullOrWhiteSpace(productName)) throw new ArgumentNullException("productName");

            if (string.IsNullOrWhiteSpace(registrySubKeyName)) throw new ArgumentNullException("registrySubKeyName");

            if (string.IsNullOrWhiteSpace(applicationConfigKey)) throw new ArgumentNullException("applicationConfigKey");

            if (string.IsNullOrWhiteSpace(nameOfTriPosConfigFile)) throw new ArgumentNullException("nameOfTriPosConfigFile");

            #endregion

            // Example: "HKEY_LOCAL_MACHINE\Software", "Gallaria" and "triPOS" give
            // "HKEY_LOCAL_MACHINE\Software\Gallaria\triPOS", the key the registry readers open.
            // The full-path properties stop at the manufacturer.
            X86RegistryPathOfTriPosConfig = string.Format(@"{0}\{1}\{2}", x86RegBaseKey, manufacturer, productName);

            X64RegistryPathOfTriPosConfig = string.Format(@"{0}\{1}\{2}", x64RegBaseKey, manufacturer, productName);

            Manufacturer = manufacturer;

            ProductName = productName;

            TriPosConfigRegistrySubKeyName = registrySubKeyName;

            ApplicationConfigurationKeyForTriPosConfig = applicationConfigKey;

            NameOfTriPosConfigFile = nameOfTriPosConfigFile;
        }

        #endregion
    }
}
