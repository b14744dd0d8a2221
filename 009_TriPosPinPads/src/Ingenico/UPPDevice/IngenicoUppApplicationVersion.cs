using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using TriPos.PinPads.Ingenico.Utilities;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Ingenico.UPPDevice
{
    /// <summary>
    /// Parses UPP firmware versions as major.minor.micro, either dotted or as a six-digit compact
    /// form.
    /// </summary>
    public class IngenicoUppApplicationVersion : ApplicationVersion
    {
        public IngenicoUppApplicationVersion(string applicationVersion) : base(applicationVersion)
        {
        }
        
        public int MicroVersion { get; protected set; }

        public override void ParseApplicationVersionString(string applicationVersion)
        {
            /*
             * Newer firmware (e.g. 3.5.5) reports a dotted version, which is split into its parts directly.
             * Versions without dots are parsed from their digits; when the leading 0 has been stripped
             * (5 characters instead of 6), the digits are padded with a leading 0 before parsing.
             */
            int result;
            // Anything that is not a plain integer takes the dotted path. Any suffix after '-' is
            // dropped first.
            if (!applicationVersion.IsNullOrEmpty() && !int.TryParse(applicationVersion, out result)) // Version has '.' in it
            {
                try
                {
                    var versionParts = applicationVersion.Split('-')[0].Split('.');
                    MajorVersion = Convert.ToInt32(versionParts[0]);
                    MinorVersion = Convert.ToInt32(versionParts[1]);
                    MicroVersion = Convert.ToInt32(versionParts[2]);
                    // For "3.5.5-beta" the parts are 3, 5 and 5, and AppVersion is 30505.
                    AppVersion = (MajorVersion * 10000) + (MinorVersion * 100) + MicroVersion;
                }
                catch (Exception)
                {
                    // Fewer than three parts, or a part that is not numeric, leaves AppVersion at
                    // 0. Any parts already set stay set.
                    AppVersion = 0;  // If version version doesn't have 3 parts exit with 0
                }
            }
            else if (!applicationVersion.IsNullOrEmpty()) // Version has no '.', parse it
            {
                // Handle applicationVersions that don't include the release number
                int[] bytes = ParseApplicationVersionBytes(applicationVersion);
                if (applicationVersion.Length >= ApplicationVersionLength)
                {
                    // Five characters means the leading 0 was dropped. So "30505" is read as
                    // "030505", giving 3.5.5, AppVersion 30505.
                    if (applicationVersion.Length == ApplicationVersionLength)
                    {
                        // Calculation needs a 6 digit applicationVersion, so pad with a leading 0
                        var paddedBytes = new List<int> { 0 };
                        paddedBytes.AddRange(bytes.ToList());
                        bytes = paddedBytes.ToArray();
                    }

                    MajorVersion = (bytes[0] * 10) + bytes[1];
                    MinorVersion = (bytes[2] * 10) + bytes[3];
                    MicroVersion = (bytes[4] * 10) + bytes[5];

                    AppVersion = (MajorVersion * 10000) + (MinorVersion * 100) + MicroVersion;
                }
            }
        }
    }
}
