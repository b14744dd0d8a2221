using System;
using System.Xml.Serialization;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// These parameters will be applied to tag DF8115: Mastercard Ppass Application Configuration
    /// </summary>
    [Serializable]
    public class EmvPayPassContactlessConfiguration
    {
        [XmlElement("cardInputCap", IsNullable = true)]
        public string CardInputCap { get; set; }

        [XmlElement("securityCapability", IsNullable = true)]
        public string SecurityCapability { get; set; }

        /// <summary>
        /// The CVM capability strings stay raw and are passed on unparsed.
        /// </summary>
        [XmlElement("eMVCVMReqCapabilities", IsNullable = true)]
        public string EMVCVMReqCapabilities { get; set; }

        [XmlElement("eMVNoCVMReqCapabilities", IsNullable = true)]
        public string EMVNoCVMReqCapabilities { get; set; }

        [XmlElement("magStripeCVMReqCapabilities", IsNullable = true)]
        public string MagStripeCVMReqCapabilities { get; set; }

        [XmlElement("magStripeNoCVMReqCapabilities", IsNullable = true)]
        public string MagStripeNoCVMReqCapabilities { get; set; }

        [XmlElement("defaultUDOL", IsNullable = true)]
        public string DefaultUDOL { get; set; }

        /// <summary>
        /// Maximum read limit for contactless cards that do not require on-device CVM
        /// </summary>
        [XmlElement("rdrCTLSTransLimitNoOnDeviceCVM", IsNullable = true)]
        public string RdrCTLSTransLimitNoOnDeviceCVMBacking { get; set; }
        /// <summary>
        /// A missing or non-numeric value reads as 999999.
        /// </summary>
        public decimal RdrCTLSTransLimitNoOnDeviceCVM => RdrCTLSTransLimitNoOnDeviceCVMBacking.ToDecimalWithDefault(999999);

        /// <summary>
        /// Maximum read limit for contactless cards that require on-device CVM
        /// </summary>
        [XmlElement("rdrCTLSTransLimitOnDeviceCVM", IsNullable = true)]
        public string RdrCTLSTransLimitOnDeviceCVMBacking { get; set; }
        /// <summary>
        /// Same fallback of 999999 as the no-on-device-CVM limit.
        /// </summary>
        public decimal RdrCTLSTransLimitOnDeviceCVM => RdrCTLSTransLimitOnDeviceCVMBacking.ToDecimalWithDefault(999999);

        [XmlElement("kernelConfig", IsNullable = true)]
        public string KernelConfig { get; set; }

        [XmlElement("contactCVMConfig", IsNullable = true)]
        public string ContactCVMConfig { get; set; }
    }
}
