using System;
using System.Xml.Serialization;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// Default settings for dynamic reader limits used for limiting the possibility of a NumericOverForce
    /// </summary>
    [Serializable]
    public class EMVContactlessLimitsDefaultDynamicReader
    {
        /// <summary>
        /// The default terminal floor limit to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("terminalFloorLimit", IsNullable = false)]
        public decimal TerminalFloorLimit { get; set; }

        /// <summary>
        /// The default CVM Required limit to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("cvmRequiredLimit", IsNullable = false)]
        public decimal CvmRequiredLimit { get; set; }

        /// <summary>
        /// The default maximum transaction amount to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("maximumTransactionAmount", IsNullable = false)]
        public decimal MaximumTransactionAmount { get; set; }
    }

    /// <summary>
    /// Additional details for a specific amount to use when sending dynamic reader limits to the kernel during a manual contactless transaction
    /// </summary>
    [Serializable]
    public class EMVContactlessLimitsSpecificDynamicReader
    {
        /// <summary>
        /// The specific amount that you should use these limits for
        /// </summary>
        [XmlElement("specificAmountSet", IsNullable = false)]
        public decimal SpecificAmountSet { get; set; }

        /// <summary>
        /// The terminal floor limit for the specific amount to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("terminalFloorLimit", IsNullable = false)]
        public decimal TerminalFloorLimit { get; set; }

        /// <summary>
        /// The CVM Required limit for the specific amount to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("cvmRequiredLimit", IsNullable = false)]
        public decimal CvmRequiredLimit { get; set; }

        /// <summary>
        /// The maximum transaction amount to send to the kernel during a manual contactless transaction
        /// </summary>
        [XmlElement("maximumTransactionAmount", IsNullable = false)]
        public decimal MaximumTransactionAmount { get; set; }
    }
}
