using System;
using TriPos.Shared.Common.Attributes;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Test Mode Type
    /// </summary>
    [Flags]
    public enum TestModeDto
    {
        /// <summary>
        /// Unknown
        /// </summary>
        [TriPosValue("UNKNOWN")]
        UKNOWN,

        /// <summary>
        /// Production
        /// </summary>
        [TriPosValue("PROD")]
        PROD,

        /// <summary>
        /// Certification
        /// </summary>
        [TriPosValue("CERT")]
        CERT,

        /// <summary>
        /// Quality Assurance
        /// </summary>
        [TriPosValue("QA")]
        QA,

        /// <summary>
        /// Develop
        /// </summary>
        [TriPosValue("DEV")]
        DEV,

        /// <summary>
        /// DEV EMV
        /// </summary>
        [TriPosValue("DEVEMV")]
        DEVEMV,

        /// <summary>
        /// Local
        /// </summary>
        [TriPosValue("LOCAL")]
        LOCAL,

        /// <summary>
        /// AppConfig
        /// </summary>
        [TriPosValue("APPCONFIG")]
        APPCONFIG
    }
}
