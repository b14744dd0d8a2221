namespace TriPos.Api.Common
{
    using System;
    using System.IO;
    using TriPos.Shared.Extensions;
    using TriPos.Shared.Utilities;

    /// <summary>
    /// Determines the location of the Tripos config file.
    /// </summary>
    public static class ApiConfig
    {
        /// <summary>
        /// Gets or sets the full application root location on disk.
        /// </summary>
        public static string ApplicationRootLocation { get; set; }

        /// <summary>
        /// Gets or sets the full location of the triPOS config file iff specified.
        /// </summary>
        public static string TriPosConfigLocation { get; set; }

        /// <summary>
        /// Gets or sets the full location of the triPOS EMV config file iff specified.
        /// </summary>
        public static string TriPosEmvConfigLocation { get; set; }

        /// <summary>
        /// Runs once on first use of ApiConfig, so later assignments to the locations do not
        /// trigger another lookup.
        /// </summary>
        static ApiConfig()
        {
            // The value is always blank at this point, because the static constructor runs before
            // any setter can be used.
            if (string.IsNullOrWhiteSpace(TriPosConfigLocation))
            {
                TriPosConfigLocation = FileUtility.GetFileLocationOnDisk("triPOS.config");

                if (File.Exists(TriPosConfigLocation))
                {
                    // For example, "C:\app\triPOS.config" becomes "C:\app\", and any "$" is
                    // doubled to "$$".
                    ApplicationRootLocation = TriPosConfigLocation.ReplaceAndEscape("triPOS.config", string.Empty, true).Replace("$", "$$");
                }

                // The EMV path is resolved only while the main config path was unset on entry.
                if (!string.IsNullOrWhiteSpace(TriPosEmvConfigLocation))
                {
                    return;
                }

                TriPosEmvConfigLocation = FileUtility.GetFileLocationOnDisk("triPOS.EMV.config");
            }
        }
    }
}
