/*
 * Locates, reads and filters the EMV configuration file for a processor. GetEmvConfiguration runs
 * four steps in order: it picks the file name from the processor, then finds the file on disk and
 * deserializes it. It then keeps only the CA public keys for the test or production environment
 * chosen at construction, and finally logs the outcome. The file name and resolved path are stored
 * on the instance, so each call overwrites what the previous one set. A missing or unreadable file
 * yields null rather than an exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Configuration
{
    public class EmvConfigurationFactory
    {
        /// <summary>
        /// The lock is static, so it is shared by every factory instance and serializes file reads
        /// across all of them.
        /// </summary>
        private static readonly object fileLock = new object();
        private readonly bool _isTestModeDto;
        /// <summary>
        /// Holds the last configuration loaded; it is null when loading failed.
        /// </summary>
        private EmvConfiguration emvConfiguration;

        public string TriPosEmvConfigLocation { get; set; }
        public string TriPosEmvConfigFileName { get; set; }

        public EmvConfigurationFactory(bool testModeDto)
        {
            _isTestModeDto = testModeDto;
        }

        public EmvConfiguration GetEmvConfiguration(ProcessorName processor, bool isUnattended = false, string deviceModel = null)
        {
            GetEmvConfigFileName(processor, isUnattended, deviceModel);
            // The result may be null. The next two steps both tolerate null, and the caller
            // receives the null as it is.
            emvConfiguration = LoadEmvConfigFromDisk();
            ExcludePublicKeysBasedOnEnvironment(emvConfiguration);
            LogStateOfEmvConfig(emvConfiguration);

            return emvConfiguration;
        }

        internal void GetEmvConfigFileName(ProcessorName processor, bool isUnattended = false, string deviceModel = null)
        {
            // Only GallariaCanada gets its own file; every other processor falls back to the default
            // file name.
            switch (processor)
            {
                case ProcessorName.Gallaria:
                    TriPosEmvConfigFileName = $"triPOS.EMV.config";
                    break;
                case ProcessorName.GallariaCanada:
                    TriPosEmvConfigFileName = $"triPOS.EMV.CA.config";
                    break;
                default:
                    TriPosEmvConfigFileName = $"triPOS.EMV.config";
                    break;
            }
        }

        private EmvConfiguration LoadEmvConfigFromDisk()
        {
            lock (fileLock)
            {
                EmvConfiguration emvConfig = null;
                // The path is resolved inside the lock and stored on the instance; null means the
                // file was not found.
                TriPosEmvConfigLocation = GetEmvConfigFileLocation();

                if (!string.IsNullOrWhiteSpace(TriPosEmvConfigLocation))
                {
                    try
                    {
                        Log.Trace("Loaded EMV configuration from disk: " + TriPosEmvConfigLocation);
                        using (FileStream fileStream = File.OpenRead(TriPosEmvConfigLocation))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(EmvConfiguration));
                            emvConfig = (EmvConfiguration)serializer.Deserialize(fileStream);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Failed to deserialize " + TriPosEmvConfigLocation, e);
                    }
                }

                return emvConfig;
            }
        }

        internal string GetEmvConfigFileLocation()
        {
            //For @cert, @prod we expect file to be in \Bin directory again. No more using TriPos\EMVConfig directory.
            var maybeLocation = FileUtility.GetFileLocationOnDisk(TriPosEmvConfigFileName);

            // note that all other Xml configuration files are optional, as they're dynamically created by triPOS if not available
            if (!File.Exists(maybeLocation))
            {
                Log.Warn($"Could not locate the triPOS EMV config file [{maybeLocation}]. Looked for file at: [{maybeLocation}] Current execution location: [{FileUtility.GetFileLocationOnDisk(".")}]. ");
                return null;
            }

            return maybeLocation;
        }

        /// <summary>
        /// Remove all CaPublicKeys that are not intended for use in our current environment.  If two CaPublicKeys entries = RID:&lt;index&gt;, the one with the matching environment designation will be used
        /// </summary>
        /// <param name="emvConfig"></param>
        internal void ExcludePublicKeysBasedOnEnvironment(EmvConfiguration emvConfig)
        {
            if (emvConfig?.CaPublicKeys == null)
            {
                return;
            }

            // Keys are matched on the exact, case-sensitive environment text. A key marked "Cert",
            // or one with no environment, is dropped in both modes.
            var currentEnvironment = _isTestModeDto ? "cert" : "prod";
            // Assigning back through the setter replaces the backing array. If no key matches, the
            // list becomes empty, and Validate would later reject it.
            emvConfig.CaPublicKeys = emvConfig.CaPublicKeys.Where(k => k.Environment == currentEnvironment).ToList();
        }

        private void LogStateOfEmvConfig(EmvConfiguration emvConfig)
        {
            if (emvConfig == null)
            {
                Log.Warn($"The CaPublicKeys defined in {TriPosEmvConfigFileName} were not loaded properly. TriPOS may not function as intended during EMV transactions.");
                return;
            }

            // This counts the keys left after the environment filter, not the keys as they appear
            // in the file.
            Log.Trace($"[CaPublicKey] {emvConfig.CaPublicKeys.Count} EMV keys were loaded into EMV config");
        }
    }
}
