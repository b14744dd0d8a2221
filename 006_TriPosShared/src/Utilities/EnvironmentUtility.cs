using System;
using System.Configuration;

namespace TriPos.Shared.Utilities
{
    public static class EnvironmentUtility
    {
        private static bool? isMono = null;
        public static bool IsMono()
        {
            if (!isMono.HasValue)
            {
                // Detected once by checking for the Mono runtime type, then cached.
                isMono = Type.GetType("Mono.Runtime") == null ? false : true;
            }

            return isMono.Value;
        }

        public static bool IsCloud()
        {
            bool ismode = false;
            // Missing or unparsable values leave the mode false.
            Boolean.TryParse(ConfigurationManager.AppSettings["CloudMode"], out ismode);
            return ismode;
        }

        public static bool IsTriPosConnectMode()
        {
            bool ismode = false;
            Boolean.TryParse(ConfigurationManager.AppSettings["ConnectMode"], out ismode);
            return ismode;
        }

        /// <summary>
        /// The requested maximum length of the queue of pending connections.
        /// The lesser of this parameter and the value from the system registry is used. The default value is 5..
        /// </summary>
        /// <remarks>
        /// Wraped in a static method for the benefit of testability since this is a system dependent
        /// </remarks>
        /// <returns>string</returns>
        public static string MaxPendingConnectionBacklog()
        {
            // Defaults to "5" when the setting is missing or reading it throws; the value is
            // returned as text and not validated.
            string maxPendingbacklog = "5";
            try
            {
                maxPendingbacklog = ConfigurationManager.AppSettings["MaxPendingConnectionBacklog"] ?? maxPendingbacklog;
            }
            catch { }
            return maxPendingbacklog;
        }

        /// <summary>
        /// Indicates that the app should be running in an integration test mode if true, otherwise the app will run in production mode
        /// </summary>
        /// <returns>bool indicating true if the app is running in integration test mode</returns>
        public static bool IsIntegrationTestMode()
        {
            bool integrationTestMode = false;
            // Missing or unparsable values give false, so production mode is the default.
            Boolean.TryParse(ConfigurationManager.AppSettings["IntegrationTest"], out integrationTestMode);
            return integrationTestMode;
        }
    }
}
