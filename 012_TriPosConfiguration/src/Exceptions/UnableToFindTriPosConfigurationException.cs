/*
 * Exception raised when no reader finds the config file. Its message names the appSettings key and
 * both manufacturer-level registry paths taken from the supplied key names.
 */
using System;
using TriPos.Configuration.ConfigPath;

namespace TriPos.Configuration.Exceptions
{
    [Serializable]
    public class UnableToFindTriPosConfigurationException : Exception
    {
        #region private constants

        private const string ErrorMessageTemplate = "Unable to find a valid triPOS.config" +
                                                    " path. We check the path of the executable, then the App.config in key \"{0}\"," +
                                                    " then in the registry under path:{1}, then in the registry under path: {2}";

        #endregion

        #region Constructors

        /// <summary>
        /// keys must be non-null, because it is dereferenced while the base message is built,
        /// before this constructor body runs.
        /// </summary>
        public UnableToFindTriPosConfigurationException(TriPosConfigurationKeyNames keys) :
            base(string.Format(ErrorMessageTemplate, keys.ApplicationConfigurationKeyForTriPosConfig,
                                keys.X86FullRegistryPathOfTriPosConfig,
                                keys.X64FullRegistryPathOfTriPosConfig))
        {

        }

        #endregion
    }
}
