/*
 * Models the whole triPOS configuration under a tripos root element and writes it back to disk.
 * Save takes the shared master-config lock and resolves TriPosConfigLocation to a disk path. It
 * then serializes this object into a memory stream and hands that to SaveMemoryStreamToFile, which
 * writes a .tmp file beside the target and copies it over. TriPosConfigLocation and Emv are
 * XmlIgnore, so neither reaches the file, and TriPosConfigLocation must be set before Save is
 * called.
 */
using System.Text;
using System.Xml.Serialization;
using System.IO;
using TriPos.Shared.Common;
using TriPos.Shared.Utilities;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Encapsulates the functionality for creating, reading and saving triPOS Master configuration files that are applied to a POS.
    /// </summary>
    [XmlRoot("tripos")]
    public class MasterConfig
    {
        /// <summary>
        /// Every section except Emv starts non-null, so a fresh instance serializes to a complete
        /// document, and sections missing from the XML keep these defaults.
        /// </summary>
        public MasterConfig()
        {
            Application = new ApplicationConfig();
            Host = new HostConfig();
            Lanes = new LaneHolder();
            Server = new ServerConfig();
            Transaction = new TransactionConfig();
            Developers = new DeveloperHolder();
            Emv = null;
        }

        [XmlElement("application")]
        public ApplicationConfig Application { get; set; }

        [XmlElement("developers")]
        public DeveloperHolder Developers { get; set; }

        [XmlElement("host")]
        public HostConfig Host { get; set; }

        [XmlElement("lanes")]
        public LaneHolder Lanes { get; set; }

        [XmlElement("server")]
        public ServerConfig Server { get; set; }

        [XmlElement("transaction")]
        public TransactionConfig Transaction { get; set; }

        /// <summary>
        /// Currently Unsupported and is not serialized.
        /// </summary>
        [XmlIgnore]
        public EmvConfiguration Emv { get; set; }

        [XmlIgnore]
        public string TriPosConfigLocation { get; set; }

        /// <summary>
        /// Saves the changed configuration to XML.
        /// </summary>
        public virtual bool Save()
        {
            var success = false;
            // Holding GlobalLocks.MasterConfigLock keeps concurrent saves in this process from
            // interleaving on the same temp file and target.
            lock (GlobalLocks.MasterConfigLock)
            {
                var xmlPath = string.Empty;
                var tmpPath = string.Empty;
                try
                {
                    xmlPath = FileUtility.GetFileLocationOnDisk(TriPosConfigLocation);
                    Log.Trace($"Attempting to save MasterConfig to [{xmlPath}].");
                    var stream = ConvertConfigToMemoryStream();
                    tmpPath = xmlPath + ".tmp";
                    success = SaveMemoryStreamToFile(stream, tmpPath, xmlPath);
                }
 
                catch (IOException e)
                {
                    // Only IOException is caught here, leaving success false and logging both
                    // paths, which are still empty if path resolution failed. Any other exception
                    // leaves the lock and reaches the caller.
                    Log.Fatal($"Could not save the triPOS config file [{TriPosConfigLocation}]. Attempted to save to: [{xmlPath}] and the temp file used was: [{tmpPath}]. {e.Message}");
                }
            }

            return success;
        }

        /// <summary>
        /// Returns false without touching disk when the stream is empty or holds only whitespace,
        /// so a failed serialization never replaces the existing file.
        /// </summary>
        private static bool SaveMemoryStreamToFile(MemoryStream stream, string tmpLocation, string fullXmlPath)
        {
            var success = false;

            if (stream.Length > 0) //Verify an actual stream came back
            {
                // Serialization leaves the position at the end of the stream, and without
                // rewinding ReadToEnd would return nothing.
                stream.Position = 0;
                var stringToWrite = new StreamReader(stream).ReadToEnd();

                if (!string.IsNullOrWhiteSpace(stringToWrite))
                {
                    // Ensure temp file doesn't exist
                    if (File.Exists(tmpLocation))
                    {
                        File.Delete(tmpLocation);
                    }

                    // Write contents to temp file
                    File.WriteAllText(tmpLocation, stringToWrite, Encoding.UTF8);

                    // Copy temp file to correct location
                    if (File.Exists(tmpLocation))
                    {
                        // The target is only overwritten by a copy of a fully written temp file,
                        // so an exception during WriteAllText leaves the previous config in place.
                        File.Copy(tmpLocation, fullXmlPath, overwrite: true);

                        // Delete temp file
                        if (File.Exists(tmpLocation))
                        {
                            File.Delete(tmpLocation);
                        }
                    }

                    Log.Trace($"Saved MasterConfig successfully to [{fullXmlPath}].");
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// has it's own namespace specification
        /// </summary>
        private MemoryStream ConvertConfigToMemoryStream()
        {
            var serializer = new XmlSerializer(typeof(MasterConfig));
            var memoryStream = new MemoryStream();
            var writer = new StreamWriter(memoryStream, Encoding.UTF8);
            var settings = new System.Xml.XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8
            };

            // Disposing the XmlWriter flushes the indented UTF-8 output into memoryStream but
            // leaves the stream open, since CloseOutput defaults to false, so the caller can
            // rewind and read it.
            using (var xmlWriter = System.Xml.XmlWriter.Create(writer, settings))
            {
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add("triPos", "http://schemas.velrebex.com/tripos");
                serializer.Serialize(xmlWriter, this);
            }

            return memoryStream;
        }
    }
}
