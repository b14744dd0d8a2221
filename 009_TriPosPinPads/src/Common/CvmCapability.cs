using System;

namespace TriPos.PinPads.Common
{
    /// <summary>
    /// Represents EMV standard Cvm Capability bytes string.
    /// </summary>
    public class CvmCapability
    {
        /// <summary>
        /// Flag bits are read with the masks of CvmCapabilitities.
        /// </summary>
        CvmCapabilitities cvmCapabilities;

        /// <summary>
        /// Constructs a new Cvm capability with the given string.
        /// </summary>
        /// <param name="cvmCapabilityByteString">The 2 bytes string that represents Cvm capabilities.</param>
        public CvmCapability(string cvmCapabilityByteString) : this((CvmCapabilitities)Convert.ToByte(cvmCapabilityByteString, 16)) { }

        /// <summary>
        /// Constructs a new Cvm capability with the given enum flags.
        /// </summary>
        /// <param name="cvmCapabilities">The enum flags that represents Cvm capabilities.</param>
        public CvmCapability(CvmCapabilitities cvmCapabilities)
        {
            this.cvmCapabilities = cvmCapabilities;
        }

        /// <summary>
        /// True when any of the three PIN methods is supported. Signature and no-CVM are not
        /// counted.
        /// </summary>
        public bool IsPinCapable => PlainTextPinForIccVerification || EncipheredPinForOnlineVerification || EncipheredPinForOfflineVerification;
        public bool PlainTextPinForIccVerification => (cvmCapabilities & CvmCapabilitities.PlainTextPinForIccVerification) == CvmCapabilitities.PlainTextPinForIccVerification;
        public bool EncipheredPinForOnlineVerification => (cvmCapabilities & CvmCapabilitities.EncipheredPinForOnlineVerification) == CvmCapabilitities.EncipheredPinForOnlineVerification;
        public bool Signature => (cvmCapabilities & CvmCapabilitities.Signature) == CvmCapabilitities.Signature;
        public bool EncipheredPinForOfflineVerification => (cvmCapabilities & CvmCapabilitities.EncipheredPinForOfflineVerification) == CvmCapabilitities.EncipheredPinForOfflineVerification;
        public bool NoCvmRequired => (cvmCapabilities & CvmCapabilitities.NoCvmRequired) == CvmCapabilitities.NoCvmRequired;
    }
}
