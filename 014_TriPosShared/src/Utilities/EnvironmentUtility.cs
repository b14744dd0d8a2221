/*
 * Answers runtime and configuration questions: whether the process runs on Mono, and three values
 * read from the application settings. The two boolean settings go through bool.TryParse, so a
 * missing or unparsable value yields false rather than an exception.
 */
using System;
using System.Configuration;

namespace TriPos.Shared.Utilities
{
    public static class EnvironmentUtility
    {
        private static bool? isMono;

        /// <summary>
        /// Checks if the current running environment is mono or not.
        /// </summary>
        /// <returns></returns>
        public static bool IsMono()
        {
            // The nullable field caches the answer, so the type lookup runs only on the first
            // call.
            if (isMono == null)
            {
                isMono = Type.GetType("Mono.Runtime") != null;
            }

            return isMono.Value;
        }

        public static bool IsCloud()
        {
            var confValue = ConfigurationManager.AppSettings["CloudMode"];
            bool authentication;
            bool.TryParse(confValue, out authentication);
            return authentication;
        }
        
        public static bool IsTriPosConnectMode()
        {
            bool result;
            bool.TryParse(ConfigurationManager.AppSettings["ConnectMode"], out result);
            return result;
        }
        
        /// <summary>
        /// Defaults to "5" when the key is absent or reading it throws.
        /// </summary>
        public static string MaxPendingConnectionBacklog()
        {
            string value = "5";
            try
            {
                // The value is returned as an unparsed string, so a non-numeric setting passes
                // through to the caller unchanged.
                value = ConfigurationManager.AppSettings["MaxPendingConnectionBacklog"] ?? value;
            }
            catch
            {
            }

            return value;
        }
    }
}
