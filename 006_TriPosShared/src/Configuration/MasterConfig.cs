using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     This class represents the triPOS master configuration.
    /// </summary>
    [XmlRoot("tripos")]
    public class MasterConfig
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="MasterConfig" /> class.
        /// </summary>
        public MasterConfig()
        {
            // Each section starts as a fresh object so a new config serializes with every section
            // element present and callers can read sections without null checks; XML
            // deserialization replaces these only for elements present in the file.
            Application = new ApplicationConfig();
            Host = new HostConfig();
            Lanes = new LaneHolder();
            Server = new ServerConfig();
            Transaction = new TransactionConfig();
            Developers = new DeveloperHolder();
        }

        /// <summary>
        ///     Gets or sets the Application configuration section.
        /// </summary>
        [XmlElement("application")]
        public ApplicationConfig Application { get; set; }

        /// <summary>
        ///     Gets or sets the DeveloperHolder configuration section.
        /// </summary>
        [XmlElement("developers")]
        public DeveloperHolder Developers { get; set; }

        /// <summary>
        ///     Gets or sets the Host configuration section.
        /// </summary>
        [XmlElement("host")]
        public HostConfig Host { get; set; }

        /// <summary>
        ///     Gets or sets the LaneHolder configuration section.
        /// </summary>
        [XmlElement("lanes")]
        public LaneHolder Lanes { get; set; }

        /// <summary>
        ///     Gets or sets the Server configuration section.
        /// </summary>
        [XmlElement("server")]
        public ServerConfig Server { get; set; }

        /// <summary>
        ///     Gets or sets the Transaction configuration section.
        /// </summary>
        [XmlElement("transaction")]
        public TransactionConfig Transaction { get; set; }

        /// <summary>
        ///     Gets or sets the triPOS config location.
        /// </summary>
        [XmlIgnore]
        public string TriPosConfigLocation { get; set; }

        /// <summary>
        ///     Save the current configuration to the file location specified by TriPosConfigLocation.
        /// </summary>
        public virtual bool Save()
        {
            // Stays false unless the stream is written out; an IOException or an empty
            // serialization both leave the method returning false.
            var saved = false;

            // Declared outside the lock and try so the catch can log both paths even when the
            // failure happened partway through.
            string determinedfile = string.Empty;
            string determinedTmpFile = string.Empty;
            //lock master config resource
            lock (GlobalLocks.MasterConfigLock)
            {
                // Only IOException is caught here; serialization or path errors from other
                // exception types propagate to the caller after the lock is released.
                try
                {
                    determinedfile = FileUtility.GetFileLocationOnDisk(this.TriPosConfigLocation);
                    Log.Trace($"Attempting to save MasterConfig to [{determinedfile}].");
                    var config = this.ConvertConfigToMemoryStream();

                    // The temp file sits beside the target, so for "tripos.config" it is
                    // "tripos.config.tmp" in the same folder.
                    determinedTmpFile = determinedfile + ".tmp";

                    saved = SaveMemoryStreamToFile(config, determinedTmpFile, determinedfile);
                }
                catch (IOException e)
                {
                    Log.Fatal($"Could not save the triPOS config file [{this.TriPosConfigLocation}]. Attempted to save to: [{determinedfile}] and the temp file used was: [{determinedTmpFile}]. {e.Message}");
                }
            }

            return saved;
        }

        /// <summary>
        ///     Convert configuration objects from memory, to a memory stream
        /// </summary>
        /// <returns>Memory Stream of config</returns>
        private MemoryStream ConvertConfigToMemoryStream()
        {
            // XmlSerializer writes every public read/write property not marked XmlIgnore, so
            // TriPosConfigLocation never reaches the file.
            var serializer = new XmlSerializer(typeof(MasterConfig));
            var memStreamOut = new MemoryStream();
            var textWriter = new StreamWriter(memStreamOut, Encoding.UTF8);
            //Setup xml writer settings for indenting of xml and utf-8 encoding
            var xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8
            };
            // Disposing the XmlWriter flushes the XML into the MemoryStream before it is returned;
            // the stream stays open for the caller to read.
            using (var writer = XmlWriter.Create(textWriter, xmlWriterSettings))
            {
                //serialize object to xml using writer
                var ns = new XmlSerializerNamespaces();
                ns.Add("triPos", "http://schemas.vendor.example/tripos");
                serializer.Serialize(writer, this);
            }

            // Position is left at the end of the written data; the reader must rewind before
            // reading.
            return memStreamOut;
        }

        /// <summary>
        /// Save memory stream to a server named tmp file, then to the file location will help prevent corruption of file
        /// </summary>
        /// <param name="stream">memory stream being save to a file location</param>
        /// <param name="tmpLocation">tmp file location</param>
        /// <param name="fullXmlPath">final destination for the save</param>
        private static bool SaveMemoryStreamToFile(MemoryStream stream, string tmpLocation, string fullXmlPath)
        {
            bool result = false;
            // A zero-length stream means nothing was serialized, so the existing file is left
            // untouched and false is returned.
            if (stream.Length > 0)
            {
                // after writing, the current position is the end of the stream, so the stream
                // needs to be reset to the beginning
                stream.Position = 0;

                // read the memory stream as a whole string
                var xmlString = new StreamReader(stream).ReadToEnd();

                // Guards against overwriting a good file with whitespace-only content.
                if (!string.IsNullOrWhiteSpace(xmlString))
                {
                    //if temporary file exists then delete it
                    if (File.Exists(tmpLocation))
                    {
                        // Removes a leftover temp file from an earlier interrupted save so the
                        // write starts from an empty file.
                        File.Delete(tmpLocation);
                    }

                    //Write memory stream out to temporary file
                    File.WriteAllText(tmpLocation, xmlString, Encoding.UTF8);

                    //Make sure that the file exists
                    if (File.Exists(tmpLocation))
                    {
                        //Copy temporary file to final destination
                        File.Copy(tmpLocation, fullXmlPath, overwrite: true);

                        //Delete temporary file
                        if (File.Exists(tmpLocation))
                        {
                            File.Delete(tmpLocation);
                        }
                    }

                    // This logs success and returns true even if the temp file was not found and
                    // the copy was skipped.
                    Log.Trace($"Saved MasterConfig successfully to [{fullXmlPath}].");
                    result = true;
                }
            }
            return result;
        }
    }
}
