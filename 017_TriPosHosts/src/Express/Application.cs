/*
 * Models the application block of an Express message, which XmlSerializer writes as ApplicationID,
 * IntegrationType and two combined elements. The application's own name and version are each
 * paired with a TriPos counterpart. Each pair travels as one tilde-joined string through
 * CombinedName or CombinedVersion, and those setters split the string back when a message is read.
 * Only the five-argument constructor sets IntegrationType, basing it on
 * EnvironmentUtility.IsCloud().
 */
using System.Text;
using System.Xml.Serialization;
using TriPos.Shared.Utilities;

namespace TriPos.Hosts.Express
{
    public class Application
    {
        /// <summary>
        /// Divides the TriPos part from the application part in both combined elements.
        /// </summary>
        public const char CombinedSeparator = '~';

        public Application()
        {
        }

        public Application(string applicationId, string applicationName, string applicationVersion)
            : this()
        {
            ApplicationId = applicationId;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
        }

        /// <summary>
        /// IntegrationType is 7 when IsCloud() returns true and 3 otherwise; the other two
        /// constructors leave it at 0 and leave the TriPos fields null.
        /// </summary>
        public Application(string applicationId, string applicationName, string applicationVersion, string triPosName,
            string triPosVersion)
            : this(applicationId, applicationName, applicationVersion)
        {
            TriPosName = triPosName;
            TriPosVersion = triPosVersion;
            if (EnvironmentUtility.IsCloud())
                IntegrationType = CloudIntegrationType;
            else
                IntegrationType = DistIntegrationType;
        }

        [XmlElement(ElementName = "ApplicationID")]
        public string ApplicationId { get; set; }

        [XmlIgnore]
        public string ApplicationName { get; set; }

        [XmlIgnore]
        public string ApplicationVersion { get; set; }

        [XmlElement(ElementName = "IntegrationType")]
        public int IntegrationType { get; set; }

        [XmlElement(ElementName = "ApplicationName")]
        public string CombinedName
        {
            // An empty or null part is left out but the separator is always written, so TriPos
            // "TP" with application "Pos" gives "TP~Pos", and two empty parts give "~".
            get
            {
                var sb = new StringBuilder();

                if (!string.IsNullOrEmpty(TriPosName))
                    sb.Append(TriPosName);
                sb.Append(CombinedSeparator);
                if (!string.IsNullOrEmpty(ApplicationName))
                    sb.Append(ApplicationName);

                return sb.ToString();
            }
            set
            {
                // The limit of 2 splits at the first '~' only: "TP~My~App" gives TriPosName "TP"
                // and ApplicationName "My~App", while "~App" gives an empty, not null, TriPosName.
                var parts = value.Split(new[] {CombinedSeparator}, 2);
                if (parts.Length >= 2)
                {
                    TriPosName = parts[0];
                    ApplicationName = parts[1];
                }
                else
                {
                    // Text with no separator is taken as the application name alone.
                    TriPosName = null;
                    ApplicationName = parts[0];
                }
            }
        }

        [XmlElement(ElementName = "ApplicationVersion")]
        public string CombinedVersion
        {
            get
            {
                var sb = new StringBuilder();

                if (!string.IsNullOrEmpty(TriPosVersion))
                    sb.Append(TriPosVersion);
                sb.Append(CombinedSeparator);
                if (!string.IsNullOrEmpty(ApplicationVersion))
                    sb.Append(ApplicationVersion);

                return sb.ToString();
            }
            set
            {
                // Same split as CombinedName: "1.0~2.3" sets TriPosVersion "1.0" and
                // ApplicationVersion "2.3".
                var parts = value.Split(new[] {CombinedSeparator}, 2);
                if (parts.Length >= 2)
                {
                    TriPosVersion = parts[0];
                    ApplicationVersion = parts[1];
                }
                else
                {
                    TriPosVersion = null;
                    ApplicationVersion = parts[0];
                }
            }
        }

        [XmlIgnore]
        public string TriPosName { get; set; }

        [XmlIgnore]
        public string TriPosVersion { get; set; }

        private const int CloudIntegrationType = 7;
        private const int DistIntegrationType = 3;
    }
}
