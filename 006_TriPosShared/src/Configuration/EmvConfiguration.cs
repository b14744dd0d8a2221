/*
 * Holds the EMV settings read from XML under the triposEmv root and checks them before use.
 * Validate walks the object graph by reflection. It checks the top-level string properties first,
 * then each RID configuration together with its AID configurations, and then the CA public keys.
 * It throws EmvConfigurationException at the first blank string or missing list. CA public keys
 * are held in the array CaPublicKeysBacking, which the serializer fills. The CaPublicKeys property
 * converts that array to and from a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Requests;

namespace TriPos.Shared.Configuration
{
    /// <summary>
    /// This covers practically all tags we did not support in triPOSEmvTagMgr.dll.  triPOS now supports all acquirers
    /// represented by the EMV kernel and can provide a config specific for any of them.  In addition to real public keys
    /// we provide dummy keys so that we can support receipts for all acquirers.
    /// </summary>
    [Serializable]
    [XmlRoot("triposEmv")]
    public class EmvConfiguration
    {
        /// <summary>
        /// Going through the CaPublicKeys setter leaves CaPublicKeysBacking as an empty array
        /// rather than null. A freshly built instance therefore reports zero keys instead of
        /// failing in ToList.
        /// </summary>
        public EmvConfiguration()
        {
            CaPublicKeys = new List<CaPublicKey>();
        }

        [XmlElement("configVersion")]
        public bool ConfigVersion { get; set; }

        [XmlElement("autoSelectApplication")]
        public bool AutoSelectApplication { get; set;}

        /// <summary>
        /// 3 bytes in hex format, letter required to be upper-case
        /// </summary>
        [XmlElement("terminalCapability")]
        public string TerminalCapability { get; set; }

        /// <summary>
        /// 5 bytes in hex format, letter required to be upper-case
        /// </summary>
        [XmlElement("additionalTerminalCapability")]
        public string AdditionalTerminalCapability { get; set; }

        [XmlElement("canadaVisaDebitAllowed")]
        public bool CanadaVisaDebitAllowed { get; set; }

        /// <summary>
        /// Need at least one RID configuration
        /// </summary>
        [XmlElement("ridConfiguration")]
        public EmvRidConfiguration[] RidConfigurations { get; set; }

        /// <summary>
        /// Dynamic Reader Limits configurations for contactless
        /// </summary>
        [XmlElement("dynamicReaderLimitsDefault", IsNullable = true)]
        public EMVContactlessLimitsDefaultDynamicReader[] DynamicReaderLimitsDefault { get; set; }

        /// <summary>
        /// Additional specific dynamic reader limits configurations for contactless
        /// </summary>
        [XmlElement("dynamicReaderLimitsSpecificSet", IsNullable = true)]
        public EMVContactlessLimitsSpecificDynamicReader[] DynamicReaderLimitsSpecificSet { get; set; }

        /// <summary>
        /// Need at least one public key
        /// </summary>
        [XmlElement("caPublicKey")]
        public CaPublicKey[] CaPublicKeysBacking { get; set; }

        /// <summary>
        /// Convenience property for serialization/deserialization Arrays vs Lists
        /// </summary>
        [XmlIgnore]
        public IList<CaPublicKey> CaPublicKeys
        {
            // Each read builds a new list, so adding to or removing from the returned list does
            // not change this configuration. To change the keys, assign a whole list back, as the
            // factory does when it filters keys by environment.
            get => CaPublicKeysBacking.ToList();
            // Null is rejected with ArgumentNullException. An empty list is accepted and stored as
            // an empty array, which ValidateCaPublicKeys later rejects as empty.
            set => CaPublicKeysBacking = value != null ? value.ToArray() : throw new ArgumentNullException(nameof(CaPublicKeys));
        }

        [XmlElement("contactlessConfiguration")]
        public EmvContactlessConfiguration ContactlessConfiguration { get; set; }

        /// <summary>
        /// Validate the application configuration
        /// </summary>
        /// <exception cref="TriPos.Shared.Exceptions.EmvConfigurationException" />
        public void Validate()
        {
            Log.Trace($"{nameof(Validate)} EMV configuration");
            // Only string-typed public properties are checked, and null, empty and whitespace-only
            // values all fail. Bool, array, list and object properties are skipped here; RIDs and
            // keys get their own checks below.
            foreach (var propertyInfo in this.GetType().GetProperties())
            {
                if (propertyInfo.PropertyType == typeof(string) && string.IsNullOrWhiteSpace(propertyInfo.GetValue(this) as string))
                {
                    throw new EmvConfigurationException("{0}, EMV configuration {1} is not set", $"{nameof(Validate)} EMV configuration", propertyInfo.Name);
                }
            }

            // The RID check runs before the key check, so a configuration with a blank RID field
            // and no valid keys reports only the RID problem.
            ValidateRidConfigurations();
            ValidateCaPublicKeys();
        }

        private void ValidateRidConfigurations()
        {
            Log.Trace($"{nameof(Validate)} EMV RID configurations");
            if (this.RidConfigurations == null)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV RID configurations, RID configurations is null");
            }

            if (this.RidConfigurations.Length == 0)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV RID configurations, RID configurations is empty");
            }

            // The index i in the message counts from zero, in the order the ridConfiguration
            // elements appear in the file.
            for (var i = 0; i < this.RidConfigurations.Length; i++)
            {
                foreach (var propertyInfo in this.RidConfigurations[i].GetType().GetProperties())
                {
                    if (propertyInfo.PropertyType== typeof(string) && string.IsNullOrWhiteSpace(propertyInfo.GetValue(this.RidConfigurations[i]) as string))
                    {
                        throw new EmvConfigurationException($"{nameof(Validate)} EMV RID configurations, RID configuration index {i}, {propertyInfo.Name} is not set");
                    }
                }
                // Each RID's AIDs are checked right after that RID's own strings, before the loop
                // moves on to the next RID.
                ValidateAidConfigurations(this.RidConfigurations[i]);
            }
        }

        private void ValidateAidConfigurations(EmvRidConfiguration ridConfiguration)
        {
            Log.Trace($"{nameof(Validate)} EMV AID configurations");
            if (ridConfiguration.AidConfigurations == null)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV AID configurations, AID configurations for RID {ridConfiguration.Rid} is null");
            }

            if (ridConfiguration.AidConfigurations.Length == 0)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV AID configurations, AID configurations for RID {ridConfiguration.Rid} is empty");
            }

            for (var j = 0; j < ridConfiguration.AidConfigurations.Length; j++)
            {
                foreach (var propertyInfo in ridConfiguration.AidConfigurations[j].GetType().GetProperties())
                {
                    // The five exempt names below are compared as text, so those AID fields may be
                    // blank. Renaming one of those properties would make it required again without
                    // any compile error.
                    if (propertyInfo.PropertyType == typeof(string)
                        && string.IsNullOrWhiteSpace(propertyInfo.GetValue(ridConfiguration.AidConfigurations[j]) as string)
                        && !propertyInfo.Name.Equals("TerminalRiskManagementData")
                        && !propertyInfo.Name.Equals("ContactlessCardDataInputCapability")
                        && !propertyInfo.Name.Equals("ContactlessCvmCapabilityCvmRequired")
                        && !propertyInfo.Name.Equals("ContactlessCvmCapabilityCvmNotRequired")
                        && !propertyInfo.Name.Equals("PaypassKernelConfiguration"))
                    {
                        throw new EmvConfigurationException($"{nameof(Validate)} EMV AID configurations, AID configuration index {j} for RID {ridConfiguration.Rid}, {propertyInfo.Name} is not set");
                    }
                }
            }
        }

        private void ValidateCaPublicKeys()
        {
            Log.Trace($"{nameof(Validate)} EMV CA public keys");
            if (this.CaPublicKeys == null)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV CA public keys, CA public keys is null");
            }

            if (this.CaPublicKeys.Count == 0)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV CA public keys, CA public keys is empty");
            }

            bool hasValidKey = false;
            // A key with any blank string property stops validation with an exception. A key whose
            // SHA-1 check fails only logs a warning and is skipped over.
            for (var k = 0; k < this.CaPublicKeys.Count; k++)
            {
                foreach (var propertyInfo in this.CaPublicKeys[k].GetType().GetProperties())
                {
                    if (propertyInfo.PropertyType == typeof(string) && string.IsNullOrWhiteSpace(propertyInfo.GetValue(this.CaPublicKeys[k]) as string))
                    {
                        throw new EmvConfigurationException($"{nameof(Validate)} EMV CA public keys, CA public key index {k}, {propertyInfo.Name} is not set");
                    }
                }

                // record valid hash lines, but do not throw an exception for invalid string lines
                if (this.CaPublicKeys[k].IsSha1HashValid())
                {
                    hasValidKey = true;
                }
                else
                {
                    Log.Warn($"{nameof(Validate)} EMV CA public keys, CA public key index {k} RID={this.CaPublicKeys[k].Rid} index={this.CaPublicKeys[k].Index:X2} is invalid");
                }
            }

            // At least one key must pass its hash check. For example, three keys where two fail
            // still pass, but three keys that all fail throw here.
            if (!hasValidKey)
            {
                throw new EmvConfigurationException($"{nameof(Validate)} EMV CA public keys, no CA public keys are valid");
            }
        }
    }
}
