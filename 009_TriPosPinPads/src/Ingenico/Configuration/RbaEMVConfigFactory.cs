/*
 * Builds the EMV configuration text for an Ingenico RBA pin pad by filling placeholder templates
 * with values from a ConfigurationEvent. The static entry point creates a factory; its constructor
 * captures the event, its EmvConfiguration and the country code. CreateEmvConfguration then builds
 * the RID/AID blocks (contact or contactless), the CA public key blocks and the config flags, and
 * maps them into a master template. Every fragment passes through MapModelValuesIntoTemplate,
 * which replaces "@Key" placeholders case-insensitively and normalizes line endings to CRLF. On
 * the contactless path each AID gets a template chosen by its kernel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TriPos.PinPads.BeginningEvents;

using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Utilities;
using TriPos.PinPads.Extensions;

namespace TriPos.PinPads.Ingenico.Configuration
{
    /// <summary>
    /// Based on the specifications, this method produces the TagLength
    /// configuration string needed to send to the Ingenico RBA pin pad to
    /// configure EMV for various countries.
    /// </summary>
    public class RbaEMVConfigFactory
    {
        /// <summary>
        /// Kept whole because TerminalId, TerminalType and IsAmexDebitAllowed are read from it
        /// during generation, not only in the constructor.
        /// </summary>
        private readonly ConfigurationEvent configurationBeginningEventArgs;
        /// <summary>
        /// Source of the RID/AID settings, CA public keys and terminal capabilities; the
        /// constructor rejects a null value.
        /// </summary>
        private readonly EmvConfiguration emvConfiguration;
        private readonly CountryCode countryCode;
        /// <summary>
        /// Compared against RID+PIX with StartsWith, so while IsAmexDebitAllowed is false, any AID
        /// whose combined hex string begins with this prefix is dropped.
        /// </summary>
        private readonly string AmexUSCommonDebit = "A00000002504";
        private string[] JCBTrnType = { "4A 43 42 2D 50~00", "4A 43 42 2D 52~20", "4A 43 42 2D 50 43~09", "4A 43 42 2D 43 61 73 68~01" };
        /// <summary>
        /// Instantiate this class
        /// </summary>
        /// <param name="configurationBeginningEventArgs"></param>
        public RbaEMVConfigFactory(ConfigurationEvent configurationBeginningEventArgs)
        {
            // The event is checked before its members are read, and EmvConfiguration is checked
            // right after, so both must be non-null for generation to run.
            configurationBeginningEventArgs.ThrowIfArgIsNull(nameof(configurationBeginningEventArgs));
            this.configurationBeginningEventArgs = configurationBeginningEventArgs;
            emvConfiguration = configurationBeginningEventArgs.EmvConfiguration;
            emvConfiguration.ThrowIfArgIsNull(nameof(emvConfiguration));
            countryCode = configurationBeginningEventArgs.CountryCode;
        }

        /// <summary>
        /// Easy to use static method to create EMV config for Ingenico (RBA)
        /// </summary>
        /// <param name="configurationBeginningEventArgs"></param>
        /// <param name="isEmvContactless"></param>
        /// <param name="rbaType"></param>
        /// <returns></returns>
        public static string CreateEmvConfgurationAsString(ConfigurationEvent configurationBeginningEventArgs, bool isEmvContactless = false, String rbaType = "")
        {
            var factory = new RbaEMVConfigFactory(configurationBeginningEventArgs);
            // A new factory is made per call, so nothing carries over between configurations;
            // rbaType only matters on the contactless path, where it gates JCB output.
            return factory.CreateEmvConfguration(isEmvContactless, rbaType);
        }

        /// <summary>
        /// Responsible for building the insanely large string that is the Ingenico's (RBA version)
        /// EMV configuration string based off configuration file and country code.
        /// It uses interpolated strings as a way to inject the variables in without modifying
        /// the template on each run.
        /// </summary>
        /// <returns></returns>
        internal string CreateEmvConfguration(bool isEmvContactless, String rbaType = "")
        {
            // get the EMV config template in pieces
            string ridTemplate;
            // Contact and contactless use different RID builders; the contact builder is called
            // with its own contactless flag left at false.
            if (isEmvContactless == true)
            {
                ridTemplate = GenerateEmvContactlessRidTemplate(emvConfiguration.RidConfigurations, rbaType);
            }
            else
            {
                ridTemplate = GenerateRidTemplate(emvConfiguration.RidConfigurations);
            }


            // The CA builder takes the flag directly, which picks its template and node numbering;
            // config flags are built the same way on both paths.
            var caKeysTemplate = GenerateCaTemplate(emvConfiguration.CaPublicKeys, isEmvContactless);
            var configFlagsTemplate = GenerateConfigFlagsTemplate();

            // data that will fill the template
            var model = new Dictionary<string, string>
            {
                {"RidsAsStringXml", ridTemplate},
                {"CaKeysAsStringXml", caKeysTemplate},
                {"ConfigFlags", configFlagsTemplate},
                {"TerminalType", configurationBeginningEventArgs.TerminalType.ToDelimitedString(" ", 2)}
            };
            string emvConfigTemplateAsString;
            if (isEmvContactless == true)
            {
                // Fragment strings are dropped into the master template already mapped, so by then
                // only the master's own placeholders are still left to replace.
                emvConfigTemplateAsString = MapModelValuesIntoTemplate(RbaConfigTemplate.TemplateMasterContactless.GetTemplateString(true), model);
            }
            else
            {
                emvConfigTemplateAsString = MapModelValuesIntoTemplate(RbaConfigTemplate.TemplateMaster.GetTemplateString(true), model);
            }
            // set the country code
            emvConfigTemplateAsString =
                emvConfigTemplateAsString.Replace("@CountryCode", countryCode.ToRbaConfigString());

            // The @CountryCode swap just above uses string.Replace, which, unlike the regex
            // mapping, is case-sensitive, so only that exact casing is replaced.
            return emvConfigTemplateAsString;
        }

        /// <summary>
        /// Normalizes all line endings to CRLF.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string NormalizeLineEnding(string input)
        {
            // CRLF pairs are first turned into the marker so the later lone-LF and lone-CR passes
            // cannot split them; e.g. "a\nb\r\nc" becomes "a~~~~b~~~~c" and then "a\r\nb\r\nc".
            const string marker = "~~~~";
            return input.Replace("\r\n", marker).Replace("\n", marker).Replace("\r", marker).Replace(marker, "\r\n");
        }

        /// <summary>
        /// Builds the config flags string
        /// </summary>
        /// <returns></returns>
        internal string GenerateConfigFlagsTemplate()
        {
            // USA selects one fixed set of flag values and every other country the opposite set;
            // most flags flip between "00" and "01", while ListOfSupportedLanguages grows from one
            // two-byte entry to two.
            var model = new Dictionary<string, string>
            {
                { "TerminalId", configurationBeginningEventArgs.TerminalId.ToPaddedByteArray(0x00).ToHexString(true) },
                { "CountryCode", countryCode.ToRbaConfigString() },
                { "TerminalCapability", emvConfiguration.TerminalCapability.ToDelimitedString(" ", 2) },
                { "AdditionalTerminalCapability", emvConfiguration.AdditionalTerminalCapability.ToDelimitedString(" ", 2) },
                { "TerminalType", configurationBeginningEventArgs.TerminalType.ToDelimitedString(" ", 2) },
                { "SupportAlternativeOptionToPSEAlgorithm", countryCode == CountryCode.Usa ? "01" : "00" },
                { "SupportCardholderConfirmation", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SupportCertificateRevocation", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SupportTransactionLog", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SupportExceptionFile", countryCode == CountryCode.Usa ? "00" : "01" },
                { "AmountAndPinEnteredOnSameKeyPad", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SkipTacIacDefaultProcessingForOnlineOnlyTerminal", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SkipTacIacDefaultProcessingForOfflineOnlyTerminal", countryCode == CountryCode.Usa ? "00" : "01" },
                { "SelectAccountType", countryCode == CountryCode.Usa ? "01" : "00" },
                { "ListOfSupportedLanguages", countryCode == CountryCode.Usa ? "65 6e" : "65 6e 66 72" } // http://www.loc.gov/standards/iso639-2/php/English_list.php
            };
            // TerminalId is written as hex from a 0x00-padded byte array, while capability fields
            // are hex text spaced with ToDelimitedString before mapping.
            var mappedTemplate = MapModelValuesIntoTemplate(RbaConfigTemplate.TemplateConfigFlags.GetTemplateString(true), model);
            return mappedTemplate;
        }

        /// <summary>
        /// Builds the RID string based off configuration
        /// </summary>
        /// <param name="ridConfigurations"></param>
        /// <returns></returns>
        internal string GenerateRidTemplate(IList<EmvRidConfiguration> ridConfigurations, bool isEmvContactless = false)
        {
            // One template is reused for every AID; its text is fetched again with
            // GetTemplateString for each AID before mapping.
            RbaConfigTemplate ridTemplate = RbaConfigTemplate.TemplateRid;
            StringBuilder ridBuilder = new StringBuilder();
            // Both branches give 0x1000, so contact and contactless numbering start at the same
            // node; only contact numbering advances below.
            var startingNode = isEmvContactless ? 0x1000 : 0x1000;
            // Output is one block per AID; a RID with no AIDs contributes nothing, and an empty
            // list yields an empty string.
            foreach (var entry in ridConfigurations)
            {
                foreach (var aid in entry.AidConfigurations)
                {
                    // continue: only an AID matching the common-debit prefix is skipped. Later
                    // AIDs under the same RID are still emitted.
                    if (!configurationBeginningEventArgs.IsAmexDebitAllowed && (entry.Rid + aid.Pix).StartsWith(AmexUSCommonDebit))
                    {
                        continue;
                    }
                    // Four uppercase hex digits, e.g. the third emitted contact AID gets 0x1002
                    // (0x1000 plus two increments).
                    var parentTagValue = string.Format("0x{0:X4}", startingNode);
                    // RID-level values (action codes, floor limit, DOLs, random selection
                    // threshold) are shared by every AID under the RID; Name, PIX and
                    // ApplicationVersionNumber come from the AID itself.
                    var model = new Dictionary<string, string>
                    {
                        { "ParentNodeTagValue", parentTagValue },
                        { "Name", aid.Name.ToPaddedByteArray(0x00).ToHexString(true) },
                        { "RidString", BuildRidString(entry.Rid + aid.Pix) },
                        { "CountryCode", countryCode.ToRbaConfigString() },
                        { "RandomSelectionThreshold", entry.RandomSelectionThreshold.DecimalAmountToSpacedHex() },
                        { "DefaultDynamicDataAuthenticationDataObjectList", entry.DefaultDynamicDataAuthenticationDataObjectList.ToDelimitedString(" ", 2) },
                        { "DefaultTransactionCertificateDataObjectList", entry.DefaultTransactionCertificateDataObjectList.ToDelimitedString(" ", 2) },
                        { "TerminalActionCodeDefault", entry.TerminalActionCodeDefault.ToDelimitedString(" ", 2) },
                        { "TerminalActionCodeDenial", entry.TerminalActionCodeDenial.ToDelimitedString(" ", 2) },
                        { "TerminalActionCodeOnline", entry.TerminalActionCodeOnline.ToDelimitedString(" ", 2) },
                        { "ApplicationVersionNumber", aid.ApplicationVersionNumber.ToDelimitedString(" ", 2) },
                        { "TerminalFloorLimit", entry.TerminalFloorLimit.DecimalAmountToSpacedHex() }
                    };
                    // only increment the node value for contact
                    if (!isEmvContactless)
                    {
                        // Incremented after the current value was formatted, so the first emitted
                        // AID uses 0x1000; skipped AIDs do not consume a node.
                        startingNode++;
                    }
                    var aidConfigAsString =
                        MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                    ridBuilder.Append(aidConfigAsString);
                }
            }
            return ridBuilder.ToString();
        }

        /// <summary>
        /// This builds the entire Rid  string as xml for all the Rids
        /// </summary>
        /// <returns></returns>
        internal string GenerateEmvContactlessRidTemplate(IList<EmvRidConfiguration> ridConfigurations, String rbaType = "")
        {
            // Only RIDs with a ContactlessConfiguration contribute; each of their AIDs yields one
            // block, four for JCB, or none when its kernel has no case or JCB is gated off.
            StringBuilder ridBuilder = new StringBuilder();

            // Any exception is written to the console and rethrown with throw;, which keeps the
            // original stack trace, so callers still see the failure.
            try
            {
                RbaConfigTemplate ridTemplate = RbaConfigTemplate.TemplateRidContactless;
                // Never incremented in this method, so every contactless block, including all JCB
                // variants, carries ParentNodeTagValue 0x1000.
                var startingNode = 0x1000;
                String aidConfigAsString = String.Empty;

                foreach (var entry in ridConfigurations)
                {
                    // RIDs without contactless settings are skipped entirely, since
                    // AddDefaultEmvContactlessConfigValues reads ContactlessConfiguration members.
                    if (entry.ContactlessConfiguration != null)
                    {
                        foreach (var aid in entry.AidConfigurations)
                        {
                            // Same common-debit filter as the contact path; it runs before the
                            // kernel switch, so it also suppresses all JCB variants of a matching
                            // AID.
                            if (!configurationBeginningEventArgs.IsAmexDebitAllowed && (entry.Rid + aid.Pix).StartsWith(AmexUSCommonDebit))
                            {
                                continue;
                            }
                            var parentTagValue = string.Format("0x{0:X4}", startingNode);
                            // A fresh model per AID is needed because
                            // AddDefaultEmvContactlessConfigValues uses Dictionary.Add, which
                            // throws on a repeated key.
                            var model = new Dictionary<string, string>();
                            // Visa and Paywave use the plain contactless template; every other
                            // handled kernel uses the custom-only template with a brand-specific
                            // block injected at @CustomTemplate; a kernel with no case adds
                            // nothing.
                            switch (entry.ContactlessConfiguration.Kernel)
                            {
                                case EmvContactlessKernel.Visa:
                                case EmvContactlessKernel.Paywave:
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactless;
                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    // Reset after each append so the shared template is ready for
                                    // the next AID, whichever case that AID takes.
                                    ridTemplate.ResetTemplate();
                                    break;

                                case EmvContactlessKernel.MasterCard:
                                case EmvContactlessKernel.USMaestro:
                                case EmvContactlessKernel.Paypass3:
                                    // ridTemplate is reassigned here; Visa/Paywave AIDs set it
                                    // back to TemplateRidContactless before use.
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                    // The brand block is injected before mapping, so its
                                    // placeholders are filled by the same model in the single
                                    // mapping pass.
                                    ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessPaypass3Custom.GetTemplateString(false));
                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    ridTemplate.ResetTemplate();
                                    break;

                                case EmvContactlessKernel.Amex:
                                case EmvContactlessKernel.MExpress:
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                    ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessAmexCustom.GetTemplateString(false));
                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    ridTemplate.ResetTemplate();
                                    break;

                                case EmvContactlessKernel.Discover:
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                    ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessDiscoverCustom.GetTemplateString(false));

                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    ridTemplate.ResetTemplate();
                                    break;

                                // Zip uses the China UnionPay custom block, and
                                // GetKernalValueForEmvContactless gives it the same kernel value
                                // as Visa.
                                case EmvContactlessKernel.Zip:
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                    ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessChinaUnionPayCustom.GetTemplateString(false));

                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    ridTemplate.ResetTemplate();
                                    break;

                                case EmvContactlessKernel.Jcb:
                                    // Enum.IsDefined with a string tests for an exact member name
                                    // of TetraDevices; the default empty rbaType fails it, so JCB
                                    // AIDs produce no output unless a matching name is passed.
                                    if (!Enum.IsDefined(typeof(TetraDevices), rbaType))
                                    {
                                        break;
                                    }
                                    // Each transaction-type entry yields a separate block for the
                                    // same AID, differing only in the JCB tag and type values.
                                    foreach (string TrnType in JCBTrnType)
                                    {
                                        ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                        ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessJCBCustom.GetTemplateString(false));

                                        AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid, TrnType);
                                        aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                        ridBuilder.Append(aidConfigAsString);
                                        ridTemplate.ResetTemplate();
                                        // The model is replaced before the next entry because the
                                        // same keys are added again; parentTagValue is reformatted
                                        // from the unchanged startingNode, so it stays 0x1000.
                                        model = new Dictionary<string, string>();
                                        parentTagValue = string.Format("0x{0:X4}", startingNode);
                                    }
                                    break;

                                case EmvContactlessKernel.Interac:
                                    ridTemplate = RbaConfigTemplate.TemplateRidContactlessCustomOnly;
                                    ridTemplate.InjectTemplate("@CustomTemplate", RbaConfigTemplate.TemplateRidContactlessInteracCustom.GetTemplateString(false));

                                    AddDefaultEmvContactlessConfigValues(model, parentTagValue, entry, aid);
                                    aidConfigAsString = MapModelValuesIntoTemplate(ridTemplate.GetTemplateString(true), model);
                                    ridBuilder.Append(aidConfigAsString);
                                    ridTemplate.ResetTemplate();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("GenerateEmvContactlessRidTemplate:" + ex.ToString());
                throw;
            }


            // Empty when no RID has contactless settings or every AID was filtered out or
            // unhandled.
            return ridBuilder.ToString();
        }

        /// <summary>
        /// Fills the model for every contactless template and must receive an empty dictionary,
        /// since each key goes in with Add; optional keys are added only when their source is
        /// present, so a placeholder without a key stays in the output as written.
        /// </summary>
        private void AddDefaultEmvContactlessConfigValues(Dictionary<string, string> model, string parentTagValue, EmvRidConfiguration ridConfig, EmvAidConfiguration aidConfig, string TrnType = "")

        {
            model.Add("ParentNodeTagValue", parentTagValue);
            // Unlike the contact path, the RID string here has no length prefix; it is RID and PIX
            // spaced.
            model.Add("RidString", (ridConfig.Rid + aidConfig.Pix).ToDelimitedString(" ", 2));
            model.Add("DefaultTransactionCertificateDataObjectList", ridConfig.DefaultTransactionCertificateDataObjectList.ToDelimitedString(" ", 2));
            model.Add("TerminalActionCodeDefault", ridConfig.ContactlessConfiguration.TerminalActionCodeDefault.ToDelimitedString(" ", 2));
            model.Add("TerminalActionCodeDenial", ridConfig.ContactlessConfiguration.TerminalActionCodeDenial.ToDelimitedString(" ", 2));
            model.Add("TerminalActionCodeOnline", ridConfig.ContactlessConfiguration.TerminalActionCodeOnline.ToDelimitedString(" ", 2));
            // Amounts come from the RID's contactless settings, not the contact floor limit used
            // by GenerateRidTemplate.
            model.Add("TerminalFloorLimit", ridConfig.ContactlessConfiguration.TerminalFloorLimit.DecimalAmountToSpacedString(6));
            model.Add("ContactlessKernel", GetKernalValueForEmvContactless(ridConfig.ContactlessConfiguration.Kernel));
            model.Add("CVMRequiredLimit", ridConfig.ContactlessConfiguration.CvmRequiredLimit.DecimalAmountToSpacedString(6));
            model.Add("ApplicationVersionNumber", aidConfig.ApplicationVersionNumber.ToDelimitedString(" ", 2));
            model.Add("TerminalTransactionQualifiers", ridConfig.ContactlessConfiguration.TerminalTransactionQualifiers.ToDelimitedString(" ", 2));
                        // Kernel is compared by enum name: every kernel except MasterCard and
                        // USMaestro gets the maximum amount raised by one cent before formatting,
                        // e.g. 100.00 becomes 100.01; those two get the configured amount.
                        if ((ridConfig.ContactlessConfiguration.Kernel.ToString() != "MasterCard") && (ridConfig.ContactlessConfiguration.Kernel.ToString() != "USMaestro"))
                        {
                            model.Add("MaximumTransactionAmount", (ridConfig.ContactlessConfiguration.MaximumTransactionAmount + 0.01M).DecimalAmountToSpacedString(6));
                        }
                        else
                            model.Add("MaximumTransactionAmount", (ridConfig.ContactlessConfiguration.MaximumTransactionAmount ).DecimalAmountToSpacedString(6));

            // Taken from the global EmvConfiguration and shared by all RIDs, whereas
            // @TerminalCapability further down comes from the RID when it is set.
            model.Add("ContactlessTerminalCapability", emvConfiguration.ContactlessConfiguration.TerminalCapability.ToDelimitedString(" ", 2));
            // An AID-level value wins; otherwise the first two characters of the spaced global
            // capability, its first byte, are used, and Substring throws if the spaced text is
            // shorter than that.
            model.Add("ContactlessCardDataInputCapability", string.IsNullOrEmpty(aidConfig.ContactlessCardDataInputCapability)?emvConfiguration.ContactlessConfiguration.TerminalCapability.ToDelimitedString(" ", 2).Substring(0,2) : aidConfig.ContactlessCardDataInputCapability.ToDelimitedString(" ", 2).Substring(0, 2));
            // CVM, security and kernel-config keys are added only for AIDs that have PayPass
            // settings; for other AIDs those placeholders stay untouched.
            if (aidConfig.payPassContactlessConfiguration != null)
            {
                // Each CVM value uses the AID's PayPass setting unchanged when present, and
                // otherwise a two-character slice of the spaced global capability.
                model.Add("ContactlessCvmCapabilityCvmRequired", string.IsNullOrEmpty(aidConfig.payPassContactlessConfiguration.EMVCVMReqCapabilities) ? emvConfiguration.ContactlessConfiguration.TerminalCapability.ToDelimitedString(" ", 2).Substring(2,2): aidConfig.payPassContactlessConfiguration.EMVCVMReqCapabilities );
                model.Add("ContactlessCvmCapabilityCvmNotRequired", string.IsNullOrEmpty(aidConfig.payPassContactlessConfiguration.EMVNoCVMReqCapabilities) ? emvConfiguration.ContactlessConfiguration.TerminalCapability.ToDelimitedString(" ", 2).Substring(2, 2) : aidConfig.payPassContactlessConfiguration.EMVNoCVMReqCapabilities);

                if (!string.IsNullOrEmpty(aidConfig.payPassContactlessConfiguration.SecurityCapability))
                {
                    model.Add("SecurityCapability", aidConfig.payPassContactlessConfiguration.SecurityCapability.ToDelimitedString(" ", 2).Substring(0, 2));
                }
                // An AID-level PaypassKernelConfiguration takes precedence over the PayPass
                // settings' KernelConfig; only the first byte of either is used, and with neither
                // present no key is added.
                if (!string.IsNullOrEmpty(aidConfig.PaypassKernelConfiguration))
                {
                    model.Add("PaypassKernelConfiguration", aidConfig.PaypassKernelConfiguration.ToDelimitedString(" ", 2).Substring(0, 2));
                }
                else if (!string.IsNullOrEmpty(aidConfig.payPassContactlessConfiguration?.KernelConfig))
                {
                    model.Add("PaypassKernelConfiguration", aidConfig.payPassContactlessConfiguration?.KernelConfig.ToDelimitedString(" ", 2).Substring(0, 2));
                }
            }

            // Added only when the AID supplies risk management data.
            if (!string.IsNullOrEmpty(aidConfig.TerminalRiskManagementData))
            {
                model.Add("TerminalRiskManagementData", aidConfig.TerminalRiskManagementData.ToDelimitedString(" ", 2));
            }

                // Only the JCB path passes TrnType; it is split on "~" into tag and type, and the
                // JCB model also gets a terminal interchange profile, defaulting to 730000 spaced
                // when the RID leaves it empty.
                if (!string.IsNullOrEmpty(TrnType))
                {
                    String[] strSplitArr = TrnType.Split("~");
                     model.Add("JCBTrnTag",  strSplitArr[0].ToString());
                     model.Add("JCBTrnType", strSplitArr[1].ToString());
                    model.Add("TerminalInterchangeProfile ",!string.IsNullOrEmpty(ridConfig.ContactlessConfiguration.TerminalInterchangeProfile) ? ridConfig.ContactlessConfiguration.TerminalInterchangeProfile.ToDelimitedString(" ", 2) : "730000".ToDelimitedString(" ", 2));
                }


            // Added only when the RID sets its own contactless capability; the global value is
            // already in @ContactlessTerminalCapability.
            if (!string.IsNullOrEmpty(ridConfig.ContactlessConfiguration.TerminalCapability))
            {
                model.Add("TerminalCapability", ridConfig.ContactlessConfiguration.TerminalCapability.ToDelimitedString(" ", 2));
            }
            // Matched on the RID's Name by exact, case-sensitive comparison, not on the kernel; a
            // missing retry limit defaults to "02".
            if (ridConfig.Name == "Interac")
            {
                if (!string.IsNullOrEmpty(ridConfig.ContactlessConfiguration.InteracRetryLimit))
                {
                    model.Add("InteracRetryLimit", ridConfig.ContactlessConfiguration.InteracRetryLimit.ToDelimitedString(" ", 2));
                }
                else
                {
                    model.Add("InteracRetryLimit", "02");
                }
            }
            // Added last, so no earlier step may add CountryCode to this model or Add would throw.
            model.Add("CountryCode", countryCode.ToRbaConfigString());
        }

        private string GetKernalValueForEmvContactless(EmvContactlessKernel Kernel)
        {

            switch (Kernel)
            {
                case EmvContactlessKernel.Jcb:
                    return "00 05";
                case EmvContactlessKernel.Discover:
                    return "00 06";
                case EmvContactlessKernel.Interac:
                    return "01 03";
                case EmvContactlessKernel.MasterCard:
                case EmvContactlessKernel.USMaestro:
                    return "00 02";
                case EmvContactlessKernel.Visa:
                case EmvContactlessKernel.Paywave:
                    return "00 03";
                case EmvContactlessKernel.Amex:
                case EmvContactlessKernel.MExpress:
                    return "00 04";
                case EmvContactlessKernel.Zip:
                    return "00 03";
                default:
                    return "00 00";
            }
        }

        /// <summary>
        /// Delimits the Rid string and optionally prefixes it with the length of the rid
        /// </summary>
        /// <param name="rid"></param>
        /// <param name="prependLength"></param>
        /// <returns></returns>
        internal static string BuildRidString(string rid, bool prependLength = true)
        {
            // Null, empty or whitespace RIDs give an empty string, so the template receives no RID
            // bytes or length.
            if (string.IsNullOrWhiteSpace(rid))
            {
                return "";
            }
            var ridString = new StringBuilder();
            if (prependLength)
            {
                // Length counts bytes, two hex characters each, written as uppercase hex padded to
                // two digits: a 14-character RID+PIX gives 7, written "07", and a 32-character one
                // gives 16, written "10".
                var length = (rid.Length / 2).ToString("X").PadLeft(2, '0');
                ridString.Append(length);
                ridString.Append(" ");
            }
            var ridAsDelimitedString = rid.ToDelimitedString(" ", 2);
            ridString.Append(ridAsDelimitedString);
            return ridString.ToString();
        }

        /// <summary>
        /// Builds the CA template from the configuration file
        /// </summary>
        /// <param name="caPublicKeys"></param>
        /// <returns></returns>
        internal string GenerateCaTemplate(IList<CaPublicKey> caPublicKeys, bool isEmvContactless)
        {
            // Contact keys are numbered from 0x1101, one node per key (0x1101, 0x1102, ...);
            // contactless keys all use 0x1000.
            RbaConfigTemplate aidTemplate = isEmvContactless ? RbaConfigTemplate.TemplateCaContactless : RbaConfigTemplate.TemplateCa;
            StringBuilder aidBuilder = new StringBuilder();
            var startingNode = isEmvContactless ? 0x1000 : 0x1101;
            foreach (var entry in caPublicKeys)
            {
                // Rid is written without a length prefix, and Index is formatted as two uppercase
                // hex digits before spacing, e.g. 146 becomes "92".
                string parentTagValue = string.Format("0x{0:X4}", startingNode);
                // the data that will fill the template
                var model = new Dictionary<string, string>
                    {
                        { "Rid", BuildRidString(entry.Rid, false) },
                        { "Index", entry.Index.ToString("X2").ToDelimitedString(" ", 2) },
                        { "Modulus", entry.Modulus.ToDelimitedString(" ", 2) },
                        { "ExponentBytes", entry.ExponentBytes.ToDelimitedString(" ") },
                        { "Sha1Hash", entry.Sha1Hash.ToDelimitedString(" ", 2) },
                        { "ParentNodeTagValue", parentTagValue }
                    };
                if (!isEmvContactless)
                {
                    startingNode++;
                }
                var caKeyAsString = MapModelValuesIntoTemplate(aidTemplate.GetTemplateString(true), model);
                aidBuilder.Append(caKeyAsString);
            }
            return aidBuilder.ToString();
        }

        /// <summary>
        /// This is where all the magic happens, where the placeholders
        /// in the template are replaced.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private string MapModelValuesIntoTemplate(string template, IDictionary<string, string> model)
        {
            // Replacements run in dictionary enumeration order, each a case-insensitive regex on
            // "@"+Key over the text so far; the key acts as a regex pattern and matches any text
            // starting with it, so a placeholder whose name begins with another key is also hit.
            template = model.Aggregate(template, (current, pair) =>
                Regex.Replace(current, @"@" + pair.Key, pair.Value, RegexOptions.IgnoreCase));
            // Normalizing after mapping gives CRLF line endings both to the template and to line
            // breaks that came in through values, including nested fragments.
            var result = NormalizeLineEnding(template);
            return result;
        }

    }
}
