/*
 * Turns the EMV settings carried by a configuration event into the text of five INI files for a
 * VeriFone pin pad. CreateEmvConfguration returns them as a map from a path under flash/ to file
 * content. Contact settings are first gathered into a CxpiEmvTable by GenerateEmvTableEntity and
 * then rendered by GenerateEmvTableInitializationFile. The contactless, preferred-AID and CA
 * public key files are written straight from the event data. Every generator reads the two fields
 * set once in the constructor and appends fixed strings alongside event values; contactless
 * amounts are multiplied by 100 and zero-padded to 12 digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.VeriFone.Configuration;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.VeriFone
{
    public class CxpiEmvConfigFactory
    {
        /// <summary>
        /// Source of the RID, AID, capability and CA public key data for most of the generators
        /// below.
        /// </summary>
        private readonly EmvConfiguration emvConfiguration;
        /// <summary>
        /// Supplies the terminal ID, terminal type, merchant category code, preferred-AID choice
        /// and custom AID screen flag, as well as the EMV settings.
        /// </summary>
        private readonly ConfigurationEvent configurationBeginningEventArgs;
        /// <summary>
        /// Folder prefix for each key in the map built by CreateEmvConfguration; for example,
        /// EMVTABLES.INI becomes flash/EMVTABLES.INI.
        /// </summary>
        private const string DeviceIniFileFolderPath = "flash/";

        public CxpiEmvConfigFactory(ConfigurationEvent configurationBeginningEventArgs)
        {
            this.configurationBeginningEventArgs = configurationBeginningEventArgs;
            emvConfiguration = configurationBeginningEventArgs.EmvConfiguration;
            // Checked with ThrowIfArgIsNull when the factory is built, so a missing
            // EmvConfiguration surfaces here rather than inside a generator. The event itself must
            // not be null, because it is dereferenced on the line above before any check.
            emvConfiguration.ThrowIfArgIsNull(nameof(EmvConfiguration));
        }

        /// <summary>
        /// Builds all five files in one pass. Dictionary.Add throws on a repeated key, but every
        /// file name here is different. An exception from any generator, such as an unset nullable
        /// flag or a malformed CAPK modulus, propagates out, and no partial map is returned.
        /// </summary>
        internal IDictionary<string, string> CreateEmvConfguration()
        {
            IDictionary<string, string> emvConfigurationFiles = new Dictionary<string, string>();

            // The contact table is built first because the EMVTABLES.INI renderer takes it as
            // input; the remaining files are written directly from the event.
            var emvTable = GenerateEmvTableEntity();
            var emvIni = CxpiConfigTemplate.TemplateEmvTablesAids.GetTemplateString();
            emvConfigurationFiles.Add($"{DeviceIniFileFolderPath}EMVTABLES.INI", GenerateEmvTableInitializationFile(emvTable, emvIni));

            // CTLSCONFIG.INI comes from the RIDs' contactless settings and lists each contactless
            // kernel only once.
            emvConfigurationFiles.Add($"{DeviceIniFileFolderPath}CTLSCONFIG.INI", GenerateContactlessInitializationFile());
            // The contactless and contact CA key files share one layout and differ only in how
            // their index entries are numbered.
            emvConfigurationFiles.Add($"{DeviceIniFileFolderPath}CTLSCAPKDATA.INI", GenerateContactlesscapkdataInitializationFile());
            emvConfigurationFiles.Add($"{DeviceIniFileFolderPath}CAPKDATA.INI", GenerateCapkData());
            // PREFERREDAIDS.INI depends on the event's PreferredAid choice as well as on the RIDs.
            emvConfigurationFiles.Add($"{DeviceIniFileFolderPath}PREFERREDAIDS.INI", GeneratePreferredAIDsFile());

            return emvConfigurationFiles;
        }

        /// <summary>
        /// Produces the EMVTABLES.INI file for the Verifone E355 product line
        /// </summary>
        /// <param name="emvTable">EMV Table D16 supported configuration</param>
        /// <returns></returns>
        internal string GenerateEmvTableInitializationFile(CxpiEmvTable emvTable, string template)
        {
            // Renders the table as INI text in this order: [Terminal], a blank line,
            // [SupportedSchemes], then a [Name.Config] and a [Name.AID] section for each scheme
            // configuration, each preceded by a blank line.
            StringBuilder sb = new StringBuilder();

            //Scheme Names with max length of 16 characters
            for (int i = 0; i < emvTable.SupportedSchemes.Count; i++)
            {
                // The truncation writes back into SupportedSchemes, so the table passed in is
                // changed. Section headers below cut sc.Name the same way, which keeps listed
                // names and headers in step; a 20-character name keeps only its first 16
                // characters in both places.
                emvTable.SupportedSchemes[i] = emvTable.SupportedSchemes[i].SafeSubstring(0, 16);
            }

            sb.AppendLine("[Terminal]");

            // Terminal values are written in the dictionary's enumeration order and without any
            // character cleaning.
            foreach (var t in emvTable.Terminal)
            {
                sb.AppendLine($"{t.Key}={t.Value}");
            }

            sb.AppendLine();
            sb.AppendLine("[SupportedSchemes]");

            for (int i = 0; i < emvTable.SupportedSchemes.Count; i++)
            {
                // Numbering starts at 1, so three schemes give Scheme1, Scheme2 and Scheme3 in
                // list order.
                sb.AppendLine($"Scheme{i + 1}={emvTable.SupportedSchemes[i]}");
            }

            foreach (var sc in emvTable.SchemeConfigurations)
            {
                sb.AppendLine();

                sb.AppendLine($"[{sc.Name.SafeSubstring(0, 16)}.Config]");

                foreach (var s in sc.Configuration)
                {
                    sb.AppendLine($"{s.Key}={s.Value}");
                }

                sb.AppendLine();

                sb.AppendLine($"[{sc.Name.SafeSubstring(0, 16)}.AID]");

                // Each AID is its own dictionary, and its keys already carry the AID's 1-based
                // number. All of one AID's lines are therefore written together before the next
                // AID's lines.
                foreach (var aid in sc.Aids)
                {
                    foreach (var s in aid)
                    {
                        // Only AID values are stripped of every character outside letters, digits,
                        // underscore and dot; Terminal and Config values are written as given. For
                        // example, "AB 12-3" becomes "AB123", and an empty AppName stays empty.
                        var value = Regex.Replace(s.Value, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
                        sb.AppendLine($"{s.Key}={value}");
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Produces the PREFERREDAIDS.ini file for the Verifone E355 product line
        /// </summary>
        /// <returns></returns>
        internal string GeneratePreferredAIDsFile()
        {
            StringBuilder sb = new StringBuilder();

            // Stays empty unless the preference is CreditAid or DebitAid.
            var aidList = new List<string>();
            // The first switch only collects AIDs and the second writes the file, so both switches
            // must list the same cases.
            switch (configurationBeginningEventArgs.PreferredAid)
            {
                case PreferredAid.CreditAid:
                case PreferredAid.DebitAid:
                    foreach (var ridConfiguration in configurationBeginningEventArgs.EmvConfiguration.RidConfigurations)
                    {
                        foreach (var aidConfiguration in ridConfiguration.AidConfigurations)
                        {
                            // The full AID is the RID followed by the PIX; RID "A000000999" and
                            // PIX "1010" give "A0000009991010".
                            var aid = ridConfiguration.Rid + aidConfiguration.Pix;
                            // EmvUtility.IsDebitAid splits the AIDs into two groups. DebitAid
                            // keeps the AIDs it marks as debit and CreditAid keeps all the others,
                            // so each AID can match only one of the two preferences.
                            if (configurationBeginningEventArgs.PreferredAid == PreferredAid.DebitAid && EmvUtility.IsDebitAid(aid))
                            {
                                aidList.Add(aid);
                            }
                            else if (configurationBeginningEventArgs.PreferredAid == PreferredAid.CreditAid && !EmvUtility.IsDebitAid(aid))
                            {
                                aidList.Add(aid);
                            }
                        }
                    }

                    break;
            }

            switch (configurationBeginningEventArgs.PreferredAid)
            {
                case PreferredAid.CreditAid:
                case PreferredAid.DebitAid:
                    // With a preference set, ModifyAIDList is ON and the collected AIDs follow. If
                    // no AID matched, the [PreferredAIDs] header is still written, with no entries
                    // under it.
                    sb.AppendLine("[MerchantSelection]");
                    sb.AppendLine("ModifyAIDList=ON");
                    sb.AppendLine();
                    sb.AppendLine("[PreferredAIDs]");
                    int i = 1;
                    foreach (var aid in aidList)
                    {
                        // PAID numbers start at 1 and follow RID order, then AID order within each
                        // RID; two matches give PAID1 and PAID2.
                        sb.AppendLine($"PAID{i++}={aid}");
                    }
                    break;
                // Any PreferredAid value other than CreditAid or DebitAid writes ModifyAIDList=OFF
                // and an empty [PreferredAIDs] section.
                default:
                    sb.AppendLine("[MerchantSelection]");
                    sb.AppendLine("ModifyAIDList=OFF");
                    sb.AppendLine();
                    sb.AppendLine("[PreferredAIDs]");
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Generates EMV table using the Scheme Configurations, such as RID, PIX, etc.
        /// </summary>
        /// <returns>EMV D16 Table</returns>
        internal CxpiEmvTable GenerateEmvTableEntity()
        {
            var terminalId = configurationBeginningEventArgs.TerminalId;
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            // Filled in two parts: terminal-wide values go into Terminal, then one scheme
            // configuration is added per RID, in RID order.
            var instance = new CxpiEmvTable();

            instance.Terminal.Add("TerminalID", terminalId);
            instance.Terminal.Add("TerminalType", terminalType);
            // The contact capability values written here are also written into each scheme's
            // TermCapabilities and AddTermCapabilities below.
            instance.Terminal.Add("Capabilities", emvConfiguration.TerminalCapability);
            instance.Terminal.Add("AdditionalCapabilities", emvConfiguration.AdditionalTerminalCapability);
            // Country code, currency code and exponent are fixed strings, not values taken from
            // the event.
            instance.Terminal.Add("CountryCode", "0840");
            instance.Terminal.Add("CurrencyCode", "0840");
            instance.Terminal.Add("CurrencyExponent", "02");

            // Each RID yields one scheme name, one Config dictionary and one dictionary per AID. A
            // RID with no AIDs still gets a scheme, with an empty AID section.
            foreach (var r in emvConfiguration.RidConfigurations)
            {
                var cxpischeme = new CxpiEmvTableSchemeConfiguration();
                var entry = new Dictionary<string, string>();

                // Limits and percentages are converted to int with Convert.ToInt32 and then to hex
                // text by IntToHex, using the width argument shown. A value outside the int range
                // makes Convert.ToInt32 throw OverflowException.
                entry.Add("FloorLimit", Convert.ToInt32(r.TerminalFloorLimit).IntToHex(4));
                entry.Add("RSThreshold", Convert.ToInt32(r.RandomSelectionThreshold).IntToHex(4));
                entry.Add("TargetRS%", Convert.ToInt32(r.RandomSelectionTargetPercentage).IntToHex(1));
                entry.Add("MaxTargetRS%", Convert.ToInt32(r.RandomSelectionMaximumTargetPercentage).IntToHex(1));
                // The TAC strings and default DOL strings are copied from the RID unchanged.
                entry.Add("TACDefault", r.TerminalActionCodeDefault);
                entry.Add("TACDenial", r.TerminalActionCodeDenial);
                entry.Add("TACOnline", r.TerminalActionCodeOnline);
                entry.Add("DefaultTDOL", r.DefaultTransactionCertificateDataObjectList);
                entry.Add("DefaultDDOL", r.DefaultDynamicDataAuthenticationDataObjectList);
                entry.Add("CountryCode", "0840");
                entry.Add("TermCapabilities", emvConfiguration.TerminalCapability);
                entry.Add("AddTermCapabilities", emvConfiguration.AdditionalTerminalCapability);
                entry.Add("TerminalType", terminalType);
                entry.Add("MerchCatCode", merchantCategoryCode);
                // From MerchID down, every entry is a fixed value shared by all schemes.
                entry.Add("MerchID", "12345678");
                entry.Add("CDAMode", "01");
                entry.Add("POSEntryMode", "05");
                entry.Add("SecurityLimit", "00000000");
                entry.Add("TermCapBelowSecLimit", "E008C8");
                entry.Add("AppFlowCapabilities", "7900080000");
                entry.Add("FallbackHandling", "00");
                entry.Add("OfflinePINBypass", "0");
                entry.Add("OnlinePINBypass", "0");

                // Characters outside letters, digits, underscore and dot are removed from the RID
                // name, so "My Scheme-1" becomes "MyScheme1". The same cleaned name goes into
                // SupportedSchemes, so the scheme list and the section headers agree.
                cxpischeme.Name = Regex.Replace(r.Name, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
                instance.SupportedSchemes.Add(cxpischeme.Name);
                cxpischeme.Configuration = entry;


                for (int i = 0; i < r.AidConfigurations.Length; i++)
                {
                    int aidIterator = i + 1; // One base index instead of zero-based
                    var a = r.AidConfigurations[i];
                    var aid = r.Rid + a.Pix;
                    var aidEntry = new Dictionary<string, string>();
                    // Every key gets the AID's number as a suffix. A RID with two AIDs yields
                    // SupportedAID1 through SecondTermAVN1 and then SupportedAID2 through
                    // SecondTermAVN2, and numbering restarts at 1 for each RID.
                    aidEntry.Add($"SupportedAID{aidIterator}", r.Rid + a.Pix);
                    // IsDisplayCustomAidScreen is nullable and read with .Value, so it must be set
                    // before this runs or InvalidOperationException is thrown. When it is true,
                    // the app name is Debit or Credit according to EmvUtility.IsDebitAid;
                    // otherwise the name is left empty.
                    if (configurationBeginningEventArgs.IsDisplayCustomAidScreen.Value)
                    {
                        aidEntry.Add($"AppName{aidIterator}", EmvUtility.IsDebitAid(aid) ? "Debit" : "Credit");
                    }
                    else
                    {
                        aidEntry.Add($"AppName{aidIterator}", "");
                    }
                    aidEntry.Add($"PartialNameAllowed{aidIterator}", "1");
                    aidEntry.Add($"TermAVN{aidIterator}", a.ApplicationVersionNumber);
                    // The second version number is fixed, while the first comes from the AID's
                    // ApplicationVersionNumber.
                    aidEntry.Add($"SecondTermAVN{aidIterator}", "0000");

                    cxpischeme.Aids.Add(aidEntry);
                }

                instance.SchemeConfigurations.Add(cxpischeme);
            }

            return instance;
        }

        /// <summary>
        /// Produces the CTLSCONFIG.INI file for the Verifone E355 product line
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessInitializationFile()
        {
            var terminalType = configurationBeginningEventArgs.TerminalType;

            var sb = new StringBuilder();
            // Apart from TerminalType, every value in the Terminal section is a fixed string.
            sb.AppendLine("[Terminal]");
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("CurrencyCode=0840");
            sb.AppendLine("CurrencyExponent=02");
            sb.AppendLine("CTLSFlowOptions=82000000000000000000");
            sb.AppendLine("MaxCTLSTxnLimit=3B9AC9FF");
            sb.AppendLine("CTLSBeepVolume=75");
            sb.AppendLine("CTLSSuccessTone=1500");
            sb.AppendLine("CTLSAlertTone=750");
            sb.AppendLine();
            sb.AppendLine("[SupportedSchemes]");

            //Scheme Names with max length of 16 characters
            IList<string> contactlessKernels = new List<string>();
            // Works in parallel with contactlessKernels: that list holds each kernel description
            // already listed, and this one holds, at the same position, the first RID that
            // produced it.
            IList<EmvRidConfiguration> contactlessKernelRidConfigurations = new List<EmvRidConfiguration>();
            // Counts only distinct kernels, so Scheme numbers have no gaps even when RIDs are
            // skipped or share a kernel.
            int schemeIndex = 0;
            foreach (var ridConfiguration in emvConfiguration.RidConfigurations)
            {
                var contactless = ridConfiguration.ContactlessConfiguration;
                // A RID without contactless settings is left out of both the scheme list and the
                // kernel sections.
                if (contactless == null)
                {
                    continue;
                }

                var contactlessKernelScheme = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
                // De-duplication compares the description before cleaning, while the listed name
                // is the cleaned form. For RIDs A, B and C with kernels X, X and Y, the list reads
                // Scheme1=X and Scheme2=Y, and the AIDs of B never reach this file.
                if (!contactlessKernels.Contains(contactlessKernelScheme))
                {
                    schemeIndex++;
                    sb.AppendLine("Scheme" + schemeIndex + "=" + Regex.Replace(contactlessKernelScheme, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled));
                    contactlessKernels.Add(contactlessKernelScheme);
                    contactlessKernelRidConfigurations.Add(ridConfiguration);
                }
            }
            sb.AppendLine();

            // Writes one section block for each kernel listed above, using the first RID that
            // has that kernel, so shared kernels do not repeat section headers.
            foreach (var ridConfiguration in contactlessKernelRidConfigurations)
            {
                var contactless = ridConfiguration.ContactlessConfiguration;
                if (contactless == null)
                {
                    continue;
                }

                string content = string.Empty;

                // Dispatch uses the lowercased enum name, not the description used for the list
                // above. A kernel that matches no case leaves content empty, so it appears under
                // [SupportedSchemes] but gets no sections of its own.
                var ridScheme = contactless.Kernel.ToString();

                switch (ridScheme.ToLower())
                {
                    case "visa":
                    case "visadebit":
                        content = GenerateContactlessConfigVisa(ridConfiguration);
                        break;
                    case "mastercard":
                    case "maestro":
                    case "usmaestro":
                        content = GenerateContactlessConfigMastercard(ridConfiguration);
                        break;
                    case "amex":
                    case "americanexpress":
                        content = GenerateContactlessConfigAmex(ridConfiguration);
                        break;
                    case "discover":
                    case "discoverdebit":
                        content = GenerateContactlessConfigDiscover(ridConfiguration);
                        break;
                    case "jcb":
                        content = GenerateContactlessConfigJcb(ridConfiguration);
                        break;
                    case "cup":
                    case "unionpay":
                        content = GenerateContactlessConfigCUP(ridConfiguration);
                        break;
                }
                // Each writer's output ends with a blank line, so the blocks can be concatenated
                // without extra separators.
                sb.Append(content);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigVisa(EmvRidConfiguration ridConfiguration)
        {
            // PadLeft only lengthens: "1234" becomes "00001234", and an ID of 8 or more characters
            // is kept as it is.
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();

            var contactless = ridConfiguration.ContactlessConfiguration;
            // Here the section prefix comes from the enum name, cleaned by the same regex, whereas
            // the other contactless writers use the enum description.
            var kernel = contactless.Kernel.ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            // Amounts are multiplied by 100, converted to int and zero-padded to 12 digits; a
            // limit of 25 gives 2500, written as "000000002500".
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TACDefault=" + contactless.TerminalActionCodeDefault);
            sb.AppendLine("TACDenial=" + contactless.TerminalActionCodeDenial);
            sb.AppendLine("TACOnline=" + contactless.TerminalActionCodeOnline);
            // Capabilities come from the shared contactless configuration on emvConfiguration, not
            // from this RID's own contactless settings, so that shared configuration must be set.
            sb.AppendLine("TermCapabilities=" + emvConfiguration.ContactlessConfiguration.TerminalCapability);
            sb.AppendLine("AddTermCapabilities=" + emvConfiguration.ContactlessConfiguration.AdditionalTerminalCapability);
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("MerchantID=12345678");
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("SupportedTech=01");
            sb.AppendLine("DefaultTDOL=" + ridConfiguration.DefaultTransactionCertificateDataObjectList);
            // Random selection values are scaled by 100 like the amounts. The threshold is padded
            // to 12 digits and the two percentages to 2, and because PadLeft never shortens, a
            // scaled percentage of 2000 is written as 2000.
            sb.AppendLine("RSThreshold=" + Convert.ToInt32(ridConfiguration.RandomSelectionThreshold * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionTargetPercentage * 100).ToString().PadLeft(2, '0'));
            sb.AppendLine("MaxTargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionMaximumTargetPercentage * 100).ToString().PadLeft(2, '0'));

            // Disable VK0 check
            sb.AppendLine("AppFlowCapabilities=0000000000");
            // Lines that start with a semicolon are INI comments, so the key is visible in the
            // file without being set.
            sb.AppendLine(";OmitNotAllowedSelection=0");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            // Writes one numbered block per AID of this RID only; AIDs of other RIDs that share
            // the kernel are not written.
            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];
                var aid = ridConfiguration.Rid + a.Pix;

                sb.AppendLine("SupportedAID" + aidIterator + "=" + aid);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("AppVersionNumbers" + aidIterator + "=" + a.ApplicationVersionNumber);
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");
                // TTQ comes from the RID's contactless settings, so every AID of the RID gets the
                // same value.
                sb.AppendLine("TTQ" + aidIterator + "=" + contactless.TerminalTransactionQualifiers);
                sb.AppendLine("AppFlowCapabilitiesVK" + aidIterator + "=0000000000");
                sb.AppendLine(";VKZeroCheckEnableSkip" + aidIterator + "=1");
                sb.AppendLine(";VKZeroCheckEnableOnline" + aidIterator + "=0");
                sb.AppendLine(";VisaDRL" + aidIterator + "=01,03,04");
            }

            sb.AppendLine();
            // Four fixed DRL entries follow. Their floor and CVM limits come from the RID's
            // contactless settings, scaled as above, except entry 3, whose floor limit is fixed;
            // the transaction limits are fixed for all four.
            sb.AppendLine($"[{kernel}.DRL]");
            sb.AppendLine("Index1=01");
            sb.AppendLine("AppProgramID1=3102682620");
            sb.AppendLine("FloorLimit1=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TxnLimit1=000000030000");
            sb.AppendLine("CVMLimit1=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features1=03");
            sb.AppendLine("Index2=04");
            sb.AppendLine("AppProgramID2=3102682612");
            sb.AppendLine("FloorLimit2=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TxnLimit2=000000030000");
            sb.AppendLine("CVMLimit2=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features2=03");
            sb.AppendLine("Index3=03");
            sb.AppendLine("AppProgramID3=3102682612000003");
            sb.AppendLine("FloorLimit3=000000002500");
            sb.AppendLine("TxnLimit3=000000030000");
            sb.AppendLine("CVMLimit3=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features3=03");
            sb.AppendLine("Index4=02");
            sb.AppendLine("AppProgramID4=3102682600");
            sb.AppendLine("FloorLimit4=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TxnLimit4=000000030000");
            sb.AppendLine("CVMLimit4=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features4=03");
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigMastercard(EmvRidConfiguration ridConfiguration)
        {
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();

            var contactless = ridConfiguration.ContactlessConfiguration;
            // Section names come from the cleaned kernel description, which is the same form
            // listed under [SupportedSchemes].
            var kernel = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TACDefault=" + contactless.TerminalActionCodeDefault);
            sb.AppendLine("TACDenial=" + contactless.TerminalActionCodeDenial);
            sb.AppendLine("TACOnline=" + contactless.TerminalActionCodeOnline);
            // As in the Visa writer, capabilities come from
            // emvConfiguration.ContactlessConfiguration rather than from the RID.
            sb.AppendLine("TermCapabilities=" + emvConfiguration.ContactlessConfiguration.TerminalCapability);
            sb.AppendLine("AddTermCapabilities=" + emvConfiguration.ContactlessConfiguration.AdditionalTerminalCapability);
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("MerchantID=12345678");
            sb.AppendLine(";MerchantName=");
            sb.AppendLine(";AcquirerID=");
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("DefaultTDOL=" + ridConfiguration.DefaultTransactionCertificateDataObjectList);
            sb.AppendLine("RSThreshold=" + Convert.ToInt32(ridConfiguration.RandomSelectionThreshold * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionTargetPercentage * 100).ToString().PadLeft(2, '0'));
            sb.AppendLine("MaxTargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionMaximumTargetPercentage * 100).ToString().PadLeft(2, '0'));

            // This value is Visa specific
            sb.AppendLine("AppFlowCapabilities=0000000000");
            sb.AppendLine("SpecialTxnAllowed=2120110200000000");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];

                sb.AppendLine("SupportedAID" + aidIterator + "=" + ridConfiguration.Rid + a.Pix);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("CHPVerNum" + aidIterator + "=0002");
                sb.AppendLine("MSRVerNum" + aidIterator + "=0001");
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");
                // payPassContactlessConfiguration is read with ?., so an AID without it gets these
                // keys with nothing after the equals sign, rather than an exception.
                sb.AppendLine($"CardInputCap{aidIterator}={a.payPassContactlessConfiguration?.CardInputCap}");
                sb.AppendLine($"SecurityCapability{aidIterator}={a.payPassContactlessConfiguration?.SecurityCapability}");
                sb.AppendLine($"ChipCVMAboveLimit{aidIterator}={a.payPassContactlessConfiguration?.EMVCVMReqCapabilities}");
                sb.AppendLine($"ChipCVMBelowLimit{aidIterator}={a.payPassContactlessConfiguration?.EMVNoCVMReqCapabilities}");
                sb.AppendLine($"MagStripeCVMAboveLimit{aidIterator}={a.payPassContactlessConfiguration?.MagStripeCVMReqCapabilities}");
                sb.AppendLine($"MagStripeCVMBelowLimit{aidIterator}={a.payPassContactlessConfiguration?.MagStripeNoCVMReqCapabilities}");
                // Both limits use the RID's maximum transaction amount, scaled by 100 and padded
                // to 12 digits. When the lookup yields null, the fallback of 50000 gives 5000000,
                // written as "000005000000".
                sb.AppendLine($"TransLimitNoOnDeviceCVM{aidIterator}={Convert.ToInt32((contactless?.MaximumTransactionAmount ?? 50000) * 100).ToString().PadLeft(12, '0')}");
                sb.AppendLine($"TransLimitOnDeviceCVM{aidIterator}={Convert.ToInt32((contactless?.MaximumTransactionAmount ?? 50000) * 100).ToString().PadLeft(12, '0')}");
                sb.AppendLine("AppFlowCapabilitiesMK" + aidIterator + "=0000000000");
                sb.AppendLine($"MaxLifeOfTornTransRec{aidIterator}=012C");
                sb.AppendLine($"MaxNumTornTransRec{aidIterator}=0");
                sb.AppendLine($";TxnCategoryCode{aidIterator}=52");
                sb.AppendLine($"KernelConfig{aidIterator}={a.payPassContactlessConfiguration?.KernelConfig}");
                sb.AppendLine($";HoldTimeValue{aidIterator}=");
                sb.AppendLine($";MessageHoldTime{aidIterator}=");
            }
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigAmex(EmvRidConfiguration ridConfiguration)
        {
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();


            var contactless = ridConfiguration.ContactlessConfiguration;
            var kernel = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TACDefault=" + contactless.TerminalActionCodeDefault);
            sb.AppendLine("TACDenial=" + contactless.TerminalActionCodeDenial);
            sb.AppendLine("TACOnline=" + contactless.TerminalActionCodeOnline);
            // Unlike the Visa and Mastercard writers, this one takes capabilities from the RID's
            // own contactless settings, with no fallback.
            sb.AppendLine("TermCapabilities=" + contactless.TerminalCapability);
            sb.AppendLine("AddTermCapabilities=" + contactless.AdditionalTerminalCapability);
            sb.AppendLine("CTLSReaderCapabilities=80");
            sb.AppendLine("TerminalTxnCapabilities=D8F00000");
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("MerchantID=12345678");
            sb.AppendLine(";MerchantName=");
            sb.AppendLine(";AcquirerID=");
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("SupportedTech=03");
            sb.AppendLine("DefaultTDOL=" + ridConfiguration.DefaultTransactionCertificateDataObjectList);
            sb.AppendLine("RSThreshold=" + Convert.ToInt32(ridConfiguration.RandomSelectionThreshold * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionTargetPercentage * 100).ToString().PadLeft(2, '0'));
            sb.AppendLine("MaxTargetRS%=" + Convert.ToInt32(ridConfiguration.RandomSelectionMaximumTargetPercentage * 100).ToString().PadLeft(2, '0'));

            // This value is Visa specific
            sb.AppendLine("AppFlowCapabilities=0000000000");
            sb.AppendLine("AdditionalTagTRM=DF700101DF71020202");
            sb.AppendLine(";OmitNotAllowedSelection=0");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];

                sb.AppendLine("SupportedAID" + aidIterator + "=" + ridConfiguration.Rid + a.Pix);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("AppVersionNumbers" + aidIterator + "=" + a.ApplicationVersionNumber);
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");

                sb.AppendLine(";AmexDRL" + aidIterator + "=81,80");
                sb.AppendLine("AppFlowCapabilitiesAK" + aidIterator + "=0000000000");
                sb.AppendLine(";AKCardReadGenAC1ARQC" + aidIterator + "=1");
            }

            sb.AppendLine();
            // Two fixed DRL entries follow, indexed 80 and 81 as in the commented AmexDRL line.
            // Their floor and CVM limits come from the RID's contactless settings, and the
            // transaction limit is fixed.
            sb.AppendLine($"[{kernel}.DRL]");
            sb.AppendLine("Index1=80");
            sb.AppendLine("FloorLimit1=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TxnLimit1=000000005000");
            sb.AppendLine("CVMLimit1=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features1=03");
            sb.AppendLine("Index2=81");
            sb.AppendLine("FloorLimit2=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TxnLimit2=000000005000");
            sb.AppendLine("CVMLimit2=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("Features2=03");
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigDiscover(EmvRidConfiguration ridConfiguration)
        {
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();
            var contactless = ridConfiguration.ContactlessConfiguration;
            var kernel = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            // Uses the RID's contactless capability when it is non-empty, otherwise the shared
            // contactless one. This writer outputs no TAC lines and uses the key
            // TermAddCapabilities, not AddTermCapabilities.
            sb.AppendLine("TermCapabilities=" + (!String.IsNullOrEmpty(contactless.TerminalCapability) ? contactless.TerminalCapability : emvConfiguration.ContactlessConfiguration.TerminalCapability));
            sb.AppendLine("TermAddCapabilities=" + (!String.IsNullOrEmpty(contactless.AdditionalTerminalCapability) ? contactless.AdditionalTerminalCapability : emvConfiguration.ContactlessConfiguration.AdditionalTerminalCapability));
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("DefaultTDOL=" + ridConfiguration.DefaultTransactionCertificateDataObjectList);
            sb.AppendLine("AppFlowCapabilities=0000000000");
            sb.AppendLine("SpecialTxnAllowed=0000000000000000");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];

                sb.AppendLine("SupportedAID" + aidIterator + "=" + ridConfiguration.Rid + a.Pix);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("AppVersionNumbers" + aidIterator + "=" + a.ApplicationVersionNumber);
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");
                sb.AppendLine("TTQ" + aidIterator + "=" + contactless.TerminalTransactionQualifiers);
                // SupportedTech is set on each AID here, whereas the Amex writer sets it once in
                // the Config section.
                sb.AppendLine("SupportedTech" + aidIterator + "=03");
            }
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigJcb(EmvRidConfiguration ridConfiguration)
        {
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            // No terminal type is read, because this writer does not output TerminalType or
            // DefaultTDOL.
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();
            var contactless = ridConfiguration.ContactlessConfiguration;
            var kernel = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TACDefault=" + contactless.TerminalActionCodeDefault);
            sb.AppendLine("TACDenial=" + contactless.TerminalActionCodeDenial);
            sb.AppendLine("TACOnline=" + contactless.TerminalActionCodeOnline);
            // When the RID's own value is null or empty, this falls back to the contact
            // capabilities on emvConfiguration, not to the shared contactless ones the Discover
            // writer uses.
            sb.AppendLine("TermCapabilities=" + (!String.IsNullOrEmpty(contactless.TerminalCapability) ? contactless.TerminalCapability : emvConfiguration.TerminalCapability));
            sb.AppendLine("TermAddCapabilities=" + (!String.IsNullOrEmpty(contactless.AdditionalTerminalCapability) ? contactless.AdditionalTerminalCapability : emvConfiguration.AdditionalTerminalCapability));
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("CombinationOptions=7B00");
            sb.AppendLine("TRMInterchangeProfile=330000");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];

                // Each AID block carries only the AID, the app name and PartialNameAllowed.
                sb.AppendLine("SupportedAID" + aidIterator + "=" + ridConfiguration.Rid + a.Pix);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Generates technology specific complete file, contains configuration and AID
        /// </summary>
        /// <returns></returns>
        internal string GenerateContactlessConfigCUP(EmvRidConfiguration ridConfiguration)
        {
            var terminalId = configurationBeginningEventArgs.TerminalId.PadLeft(8, '0');
            var terminalType = configurationBeginningEventArgs.TerminalType;
            var merchantCategoryCode = configurationBeginningEventArgs.MerchantCategoryCode;

            var sb = new StringBuilder();
            var contactless = ridConfiguration.ContactlessConfiguration;
            var kernel = contactless.Kernel.GetDescriptionFromEnumValue().ToString();
            kernel = Regex.Replace(kernel, "[^a-zA-Z0-9_.]+", "", RegexOptions.Compiled);
            sb.AppendLine($"[{kernel}.Config]");
            sb.AppendLine("CVMLimit=" + Convert.ToInt32(contactless.CvmRequiredLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("FloorLimit=" + Convert.ToInt32(contactless.TerminalFloorLimit * 100).ToString().PadLeft(12, '0'));
            sb.AppendLine("TranLimit=" + Convert.ToInt32(contactless.MaximumTransactionAmount * 100).ToString().PadLeft(12, '0'));
            // Capabilities come directly from the contact configuration, and any capabilities set
            // on the RID's contactless settings are ignored.
            sb.AppendLine("TermCapabilities=" + emvConfiguration.TerminalCapability);
            sb.AppendLine("AddTermCapabilities=" + emvConfiguration.AdditionalTerminalCapability);
            sb.AppendLine("CountryCode=0840");
            sb.AppendLine("MerchantCatCode=" + merchantCategoryCode);
            sb.AppendLine("TerminalID=" + terminalId);
            sb.AppendLine("TerminalType=" + terminalType);
            sb.AppendLine("DefaultTDOL=" + ridConfiguration.DefaultTransactionCertificateDataObjectList);
            // AppFlowCapabilities is written with an empty value.
            sb.AppendLine("AppFlowCapabilities=");
            sb.AppendLine("SpecialTxnAllowed=0000000000000000");
            sb.AppendLine();
            sb.AppendLine($"[{kernel}.AID]");

            for (int i = 0; i < ridConfiguration.AidConfigurations.Length; i++)
            {
                int aidIterator = i + 1; // One base index instead of zero-based
                var a = ridConfiguration.AidConfigurations[i];

                sb.AppendLine("SupportedAID" + aidIterator + "=" + ridConfiguration.Rid + a.Pix);
                sb.AppendLine("AppName" + aidIterator + "=" + a.Name);
                sb.AppendLine("AppVersionNumbers" + aidIterator + "=" + a.ApplicationVersionNumber);
                sb.AppendLine("PartialNameAllowed" + aidIterator + "=1");
                sb.AppendLine("TTQ" + aidIterator + "=" + contactless.TerminalTransactionQualifiers);
                sb.AppendLine("SupportedTech" + aidIterator + "=03");
            }
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Writes CTLSCAPKDATA.INI: a [CAPUBLICKEYS] index that lists every key as Rid.Index, a
        /// blank line, then a .Data section and a .Modulus section for each key. Index entries here
        /// are numbered from 0 (CAPK0, CAPK1 and so on). With no keys, the file holds only the
        /// header and a blank line.
        /// </summary>
        internal string GenerateContactlesscapkdataInitializationFile()
        {
            var capkData = new StringBuilder();
            // Index lines and key sections go into separate builders so that the whole index can
            // come before all key sections; the two are joined at the end.
            var capkIndexData = new StringBuilder();
            capkIndexData.AppendLine("[CAPUBLICKEYS]");

            for (int i = 0; i < emvConfiguration.CaPublicKeys.Count; i++)
            {
                var capkdata = emvConfiguration.CaPublicKeys[i];
                // The key index becomes two uppercase hex digits, so 9 gives "09" and 146 gives
                // "92". It is joined to the RID with a dot in the index entry, but without one in
                // section names.
                var capkIndex = capkdata.Index.ToString("X2");
                capkIndexData.AppendLine($"CAPK{i}={capkdata.Rid}.{capkIndex}");
                capkData.AppendLine($"[{capkdata.Rid}{capkIndex}.Data]");
                // The modulus is hex text with two characters per byte, so a 256-character modulus
                // gives ModulusLen=128.
                capkData.AppendLine($"ModulusLen={capkdata.Modulus.Length / 2}");
                // Exponent text is padded to at least two characters; 3 gives "03".
                capkData.AppendLine("Exponent=" + capkdata.Exponent.ToString().PadLeft(2, '0'));
                capkData.AppendLine("Hash=" + capkdata.Sha1Hash);
                capkData.AppendLine();

                capkData.AppendLine($"[{capkdata.Rid}{capkIndex}.Modulus]");
                var modulusList = new List<string>();
                // The modulus is cut into eight equal pieces, so 256 characters give Mod1 to Mod8
                // of 32 characters each. Its length must be a positive multiple of 8: otherwise
                // Substring runs past the end and throws, or a piece size of 0 never advances j.
                var moduluSectionSize = capkdata.Modulus.Length / 8;
                for (int j = 0; j < capkdata.Modulus.Length;)
                {
                    modulusList.Add(capkdata.Modulus.Substring(j, moduluSectionSize));
                    j += moduluSectionSize;
                }

                for (int j = 0; j < modulusList.Count; j++)
                {
                    capkData.AppendLine($"Mod{j + 1}={modulusList[j]}");
                }

                capkData.AppendLine();
            }
            capkIndexData.AppendLine();
            capkIndexData.Append(capkData);
            return capkIndexData.ToString();
        }

        /// <summary>
        /// Writes CAPKDATA.INI in the same layout as GenerateContactlesscapkdataInitializationFile,
        /// except that index entries start at CAPK1.
        /// </summary>
        internal string GenerateCapkData()
        {
            var capkData = new StringBuilder();
            var capkIndexData = new StringBuilder();
            capkIndexData.AppendLine("[CAPUBLICKEYS]");

            for (int i = 0; i < emvConfiguration.CaPublicKeys.Count; i++)
            {
                var capkdata = emvConfiguration.CaPublicKeys[i];
                var capkIndex = capkdata.Index.ToString("X2");
                // Keys are numbered in list order, so entries run CAPK1, CAPK2 and so on.
                capkIndexData.AppendLine($"CAPK{i + 1}={capkdata.Rid}.{capkIndex}");
                capkData.AppendLine($"[{capkdata.Rid}{capkIndex}.Data]");
                capkData.AppendLine($"ModulusLen={capkdata.Modulus.Length / 2}");
                capkData.AppendLine("Exponent=" + capkdata.Exponent.ToString().PadLeft(2, '0'));
                capkData.AppendLine("Hash=" + capkdata.Sha1Hash);
                capkData.AppendLine();

                capkData.AppendLine($"[{capkdata.Rid}{capkIndex}.Modulus]");
                var modulusList = new List<string>();
                // Uses the same eight-way split, and the same length rule, as the contactless CAPK
                // writer.
                var moduluSectionSize = capkdata.Modulus.Length / 8;
                for (int j = 0; j < capkdata.Modulus.Length;)
                {
                    modulusList.Add(capkdata.Modulus.Substring(j, moduluSectionSize));
                    j += moduluSectionSize;
                }

                for (int j = 0; j < modulusList.Count; j++)
                {
                    capkData.AppendLine($"Mod{j + 1}={modulusList[j]}");
                }

                capkData.AppendLine();
            }
            // This blank line separates the index from the first key section.
            capkIndexData.AppendLine();
            capkIndexData.Append(capkData);
            return capkIndexData.ToString();
        }
    }
}
