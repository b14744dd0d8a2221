/*
 * Reads two facts about the running program: a cached informational version string for the entry
 * assembly, and the folder the executing assembly was loaded from.
 */
using System;
using System.IO;
using System.Reflection;

namespace TriPos.Shared.Utilities
{
    public static class AssemblyUtility
    {
        private static string informationalVersion = string.Empty;

        public static string GetAssemblyInformationalVersion()
        {
            // Only a non-blank result is kept, so a null result, as when there is no entry
            // assembly, is worked out again on every call.
            if (string.IsNullOrWhiteSpace(AssemblyUtility.informationalVersion))
            {
                // The numeric version is a fallback that an AssemblyInformationalVersionAttribute
                // overrides below.
                AssemblyUtility.informationalVersion = Assembly.GetEntryAssembly()?.GetName().Version.ToString();
                var attributes = Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    AssemblyUtility.informationalVersion = ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
                }
            }

            return AssemblyUtility.informationalVersion;
        }

        public static string GetExcecutingAssemblyDirectory()
        {
            // CodeBase is a file URI, so unescaping its path turns, for example, %20 back into a
            // space before the folder is taken.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
        }
    }
}
