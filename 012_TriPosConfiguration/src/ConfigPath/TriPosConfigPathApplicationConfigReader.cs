/*
 * Reads the config file path from the application's appSettings, under the key named by
 * ApplicationConfigurationKeyForTriPosConfig. It reports success only when that value names an
 * existing file.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;

namespace TriPos.Configuration.ConfigPath
{
    public class TriPosConfigPathApplicationConfigReader : TriPosConfigPathReader
    {
        #region Member variables

        private readonly NameValueCollection appSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// The parameterless form binds to the process's ConfigurationManager.AppSettings and the
        /// default key names.
        /// </summary>
        public TriPosConfigPathApplicationConfigReader() : this(TriPosConfigurationKeyNames.CreateWithDefaults(), 
                                                                    ConfigurationManager.AppSettings)
        {
        }

        public TriPosConfigPathApplicationConfigReader(TriPosConfigurationKeyNames triPosConfigurationKeyNames,
                                                            NameValueCollection appSettings) : base(triPosConfigurationKeyNames)
        {
            
            if (appSettings == null) throw new ArgumentNullException("appSettings");

            this.appSettings = appSettings;
        }

        #endregion

        #region Public/Overriden methods

        public override bool TryGetTriPosConfigPath(out string validPathResult)
        {
            validPathResult = null;

            // An empty collection returns false at once; a missing key would give null from the
            // indexer, which FilePathIsValid also rejects.
            if (!appSettings.HasKeys()) return false;

            // The raw setting stays in the out value even when validation then fails, so callers
            // must go by the return value, not the string.
            validPathResult = appSettings[TriPosConfigurationKeyNames.ApplicationConfigurationKeyForTriPosConfig];

            return FilePathIsValid(validPathResult);
        }

        #endregion
    }
}
