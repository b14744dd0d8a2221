using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.PinPads.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.VeriFone.Responses.FormAgent
{
    /// <summary>
    /// Handles the get version response.
    /// </summary>
    public class GetVersionResponse : ResponseBase
    {
        /// <summary>
        /// The packages version key
        /// </summary>
        private const string PackagesVersionKey = "PACKAGES";

        /// <summary>
        /// The command
        /// </summary>
        private const string Command = "XVER";

        /// <summary>
        /// The XGetVer Minimum response field count
        /// </summary>
        private const int MinimumResponseFieldCount = 7;

        /// <inheritdoc/>
        public override bool Successful => this.VersionItems.Count > 0 && this.PackageVersions.Count > 0;

        public override bool ParseResponse(byte[] response)
        {
            string responseString = response.ToAsciiString();

            // Both dictionaries are cleared first so a failed parse does not keep old versions.
            this.VersionItems.Clear();
            this.PackageVersions.Clear();

            if (!ValidateCommandTypeAndLength(responseString, Command, MinimumResponseFieldCount))
            {
                return false;
            }

            string[] xpiFields = responseString.Split(TriPos.Shared.PinPadConstants.SeparatorField);

            for (int i = 1; i < xpiFields.Length; i++)
            {
                // Each field must contain '=', or reading the value throws.
                string[] pair = xpiFields[i].Split('=');
                pair[0] = pair[0].Trim();
                pair[1] = pair[1].Trim();
                if (pair[0] == PackagesVersionKey)
                {
                    // contains the list of application with their version, in the following
                    // format (APP_name_1:ver_str1;APP_name_2:ver_str2;APP_name_3:ver_str3;...;LAST_APP_name:st_ver_str)
                    string[] applications = pair[1].Split(new char[] { ';' });
                    // Each package entry must be "name:version"; an entry with no colon, such as
                    // an empty one after a trailing ';', throws.
                    var applicationsVersions = from application in applications
                                               select application.Split(new char[] { ':' });

                    foreach (string[] appVer in applicationsVersions)
                    {
                        // Add throws on a duplicate package name; the same applies to repeated
                        // version keys below.
                        this.PackageVersions.Add(appVer[0].Trim(), appVer[1].Trim());
                    }
                }
                else
                {
                    this.VersionItems.Add(pair[0].Trim(), pair[1].Trim());
                }
            }

            // A missing PACKAGES entry is reported but still returns true; Successful will be
            // false.
            if (this.PackageVersions.Count == 0)
            {
                this.ErrorMessage = "VerifoneFAXPI XVER missing PACKAGES";
            }

            return true;
        }

        /// <summary>
        /// Gets the full version dictionary.
        /// </summary>
        public Dictionary<string, string> VersionItems { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets the package versions keyed by application name.
        /// </summary>
        public Dictionary<string, string> PackageVersions { get; } = new Dictionary<string, string>();
    }
}
