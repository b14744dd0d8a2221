using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.Versioning;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Static class containing utilites for getting the assembly version and directory.
    /// </summary>
    public static class AssemblyUtility
    {
        private static string informationalVersion = string.Empty;

        public static string GetAssemblyInformationalVersion()
        {
            if (string.IsNullOrWhiteSpace(informationalVersion))
            {
                // Default to returning the version, might be overriden below if it has an assemblyinformationalversion attribute.
                informationalVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // Check if this assembly has a AssemblyInformationalVersionAttribute (for using custom version numbers).
                var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
                if (attributes.Length > 0)
                {
                    informationalVersion = ((AssemblyInformationalVersionAttribute)attributes[0]).InformationalVersion;
                }
            }
            return informationalVersion;
        }

        /// <summary>
        /// Gets the directory for which the executing assembly is running from.
        /// </summary>
        /// <returns>String pointing to directory</returns>
        public static string GetExcecutingAssemblyDirectory()
        {
            // CodeBase is a file URI, so the path is unescaped to turn sequences such as "%20"
            // back into spaces before taking the directory.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uriBuilder.Path);
            return System.IO.Path.GetDirectoryName(path);
        }
    }
}
