/*
 * Parses a pin pad firmware version string into major, adaptation and minor numbers plus a
 * combined AppVersion integer, and compares two parsed versions. The constructor runs the virtual
 * parser. In the cloud, a dotted string goes through System.Version. Otherwise,
 * ParseApplicationVersionBytes maps each character to a number and fills in MajorVersion and
 * SpecificAdaptation. For strings shorter than five characters it also fills in the minor number
 * and AppVersion.
 */
using System;
using TriPos.PinPads.Utilities;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;
using ServiceStack;

namespace TriPos.PinPads.Ingenico.Utilities
{
    public class ApplicationVersion : IApplicationVersion
    {
        /// <summary>
        /// ASCII '0'; subtracting it turns a digit character into its value.
        /// </summary>
        protected const int AsciiValueZero = 48;
        protected const int AsciiValueNine = 59;
        protected const int AsciiValueA = 65;
        protected const int AsciiValuez = 122;
        /// <summary>
        /// Subtracting this from a letter maps 'A' to 10, 'B' to 11, and so on.
        /// </summary>
        protected const int AsciiValue7 = 55;

        /// <summary>
        /// Strings at least this long get their minor number and AppVersion in
        /// ParseApplicationVersionString. Shorter ones get them inside
        /// ParseApplicationVersionBytes.
        /// </summary>
        protected const int ApplicationVersionLength = 5;
        
        public ApplicationVersion(string applicationVersion)
        {
            // The call is virtual, so a subclass override replaces this parsing and runs before
            // the subclass constructor body.
            ParseApplicationVersionString(applicationVersion);
        }
        
        public int MajorVersion { get; protected set; }
        public int MinorVersion { get; protected set; }
        public int SpecificAdaptation { get; protected set; }
        public int AppVersion { get; protected set; }
        
        /// <summary>
        /// Returns -1 for null, 0 when this version is older than value, and 1 when it is newer or
        /// equal. For example, 12.3.05 against 12.4.01 gives 0 because the adaptation is lower. The
        /// cast throws if value isn't an ApplicationVersion.
        /// </summary>
        public int CompareVersion(IApplicationVersion value)
        {
            if (value == null)
            {
                return -1;
            }

            // A minor of -1 comes from unparseable characters, so the version is treated as
            // unknown.
            if (MinorVersion != -1)
            { 
                var applicationVersion = (ApplicationVersion) value;
                if (MajorVersion.CompareTo(applicationVersion.MajorVersion) < 0 ||
                    (MajorVersion.CompareTo(applicationVersion.MajorVersion) == 0 &&
                     SpecificAdaptation.CompareTo(applicationVersion.SpecificAdaptation) == 0 &&
                     MinorVersion.CompareTo(applicationVersion.MinorVersion) < 0) ||
                    (MajorVersion.CompareTo(applicationVersion.MajorVersion) == 0 &&
                     SpecificAdaptation.CompareTo(applicationVersion.SpecificAdaptation) < 0))
                {
                    return 0;
                }
                return 1;
            }
            Log.Trace("Unknown Version of RBA on PIN pad.");
            return -1;
        }
        
        public virtual void ParseApplicationVersionString(string applicationVersion)
        {
            /*
             * If we are running in the cloud, the VCL module is used and the firmware version is different which
             * causes the below parsing logic to fail. The below logic is the easiest way to overcome this.
             */
            Version result;
            // For "12.3.45", Major is 12, SpecificAdaptation 3 and MinorVersion 45. AppVersion
            // drops the last dotted part and the dots, giving 123.
            if (!applicationVersion.IsNullOrEmpty() && EnvironmentUtility.IsCloud() && Version.TryParse(applicationVersion, out result))
            {
                MajorVersion = result.Major;
                SpecificAdaptation = result.Minor;
                MinorVersion = result.Build;
                AppVersion = applicationVersion.Substring(0, (applicationVersion.LastIndexOf(".", StringComparison.InvariantCulture))).ReplaceAll(".", string.Empty).ToInt();
                return;
            }

            if (!applicationVersion.IsNullOrEmpty())
            {
                // This call also sets MajorVersion and SpecificAdaptation from the first three
                // characters.
                var versionBytes = ParseApplicationVersionBytes(applicationVersion);

                if (applicationVersion.Length >= ApplicationVersionLength)
                {
                    // For "12345", Major is 12, SpecificAdaptation 3 and MinorVersion 45, so
                    // AppVersion is 12000 + 300 + 45 = 12345.
                    MinorVersion = versionBytes[3] * 10 + versionBytes[4];
                    AppVersion = (MajorVersion * 1000) + (SpecificAdaptation * 100) + MinorVersion;
                }
            }
        }

        public int[] ParseApplicationVersionBytes(string applicationVersion)
        {
            var bytes = System.Text.Encoding.ASCII.GetBytes(applicationVersion);

            var result = new int[bytes.Length];
            // A digit maps to 0–9, a letter from the third position on maps to 10 or more, and
            // anything else maps to -1.
            for (int i = 0; i < applicationVersion.Length; i++)
            {
                if (bytes[i] >= AsciiValueZero && bytes[i] <= AsciiValueNine)
                {
                    result[i] = bytes[i] - AsciiValueZero;
                }
                else if (bytes[i] >= AsciiValueA && bytes[i] <= AsciiValuez && i >= 2)
                {
                    result[i] = bytes[i] - AsciiValue7;
                }
                else
                {
                    result[i] = -1;
                }
            }

            // The first two characters form the major number, e.g. "12" gives 12.
            MajorVersion = (result[0] * 10) + result[1];
            SpecificAdaptation = result[2];
            
            // For "1234", AppVersion is 1200 + 30 + 4 = 1234. For "123A", the minor is 10 and
            // AppVersion is 12000 + 300 + 10 = 12310.
            if (applicationVersion.Length < ApplicationVersionLength)
            {
                MinorVersion = result[3];

                // If the minor number is a single digit,then just multiply it by 10 to make the new minor version number,else use the .net semantics
                if (MinorVersion < 10)
                    AppVersion = MajorVersion*100 + SpecificAdaptation*10 + MinorVersion;
                else if (SpecificAdaptation >= 10 && MinorVersion >= 10)
                    AppVersion = MajorVersion*10000 + SpecificAdaptation*100 + MinorVersion;
                else
                    AppVersion = MajorVersion*1000 + SpecificAdaptation*100 + MinorVersion;
            }

            return result;
        }
        
        public override string ToString()
        {
            // Prints the adaptation before the minor, e.g. 12.3.45.
            return $"{MajorVersion}.{SpecificAdaptation}.{MinorVersion}";
        }
    }
}
