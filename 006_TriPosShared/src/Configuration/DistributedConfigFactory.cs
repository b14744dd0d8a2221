using System;
using System.IO;
using System.Xml.Serialization;

using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    ///     Reads the triPOS.config file at TriPosConfigLocation into a <see cref="MasterConfig" />, the way
    ///     MasterConfig.Save writes it (root element "tripos"). The file is read on first use and again each time
    ///     a change is announced finished through NotifyOfChange; until then the last read config is handed out.
    /// </summary>
    public class DistributedConfigFactory : IDistributedConfigFactory
    {
        private readonly object loadLock = new object();
        private MasterConfig masterConfig;
        private DateTime lastDiskLoadTime = DateTime.MinValue;

        /// <summary>
        ///     Gets or sets the path of the triPOS.config file to read.
        /// </summary>
        public string TriPosConfigLocation { get; set; }

        /// <summary>
        ///     Returns the config read from disk; the first call reads the file and throws if it can't be read.
        /// </summary>
        public MasterConfig GetMasterConfig()
        {
            lock (this.loadLock)
            {
                if (this.masterConfig == null)
                {
                    this.masterConfig = this.LoadFromDisk();
                }

                return this.masterConfig;
            }
        }

        /// <summary>
        ///     A writer is about to change the file; the config read before stays in use until NotifyOfChange.
        /// </summary>
        public void NotifyOfChanging()
        {
            Log.Trace($"The triPOS config [{this.TriPosConfigLocation}] is being changed.");
        }

        /// <summary>
        ///     A writer has changed the file: read it again. If the new file can't be read, the config read
        ///     before stays in use.
        /// </summary>
        public void NotifyOfChange()
        {
            lock (this.loadLock)
            {
                try
                {
                    this.masterConfig = this.LoadFromDisk();
                }
                catch (Exception e)
                {
                    Log.Error($"Could not reload the triPOS config [{this.TriPosConfigLocation}]; the previous configuration stays in use.", e);
                }
            }
        }

        /// <summary>
        ///     When the config file was last read from disk (DateTime.MinValue before the first read).
        /// </summary>
        public DateTime GetLastDiskLoadTime()
        {
            return this.lastDiskLoadTime;
        }

        public void Dispose()
        {
        }

        private MasterConfig LoadFromDisk()
        {
            var path = FileUtility.GetFileLocationOnDisk(this.TriPosConfigLocation);

            lock (GlobalLocks.MasterConfigLock)
            {
                using (var stream = File.OpenRead(path))
                {
                    var config = (MasterConfig)new XmlSerializer(typeof(MasterConfig)).Deserialize(stream);
                    config.TriPosConfigLocation = path;
                    this.lastDiskLoadTime = DateTime.Now;
                    Log.Trace($"Loaded MasterConfig from [{path}].");
                    return config;
                }
            }
        }
    }
}
