/*
 * Configures EMV on a VeriFone XPI pin pad and extends the base XPI EMV configuration.
 * ConfigEmvAsync runs a fixed sequence. It sets user interaction timeouts first, then runs the
 * base EMV setup, then sets the remove card timer and the card brand kernel version flags, and
 * finally builds a preferred AID file. The preferred AID step writes an INI file next to the
 * running assembly from the RID and AID configurations in the event. It then uploads that file
 * through a file helper that shares the base request handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;
using TriPos.PinPads.WriteFile;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.Configuration
{
    public class VeriFoneFormAgentXpiPinPadEmvConfig : VerifoneXpiPinPadEmvConfig
    {
	    /// <summary>
	    /// Uploads files to the device; it is built once in the constructor around the base class
	    /// request handler, so uploads go through the same request channel as the other commands.
	    /// </summary>
	    private readonly VeriFoneFormAgentFileHelper veriFoneFormAgentFileHelper;

	    public VeriFoneFormAgentXpiPinPadEmvConfig(IPinPadTransport transport, IPinPadDisplay display, IPacketValidator packetValidator, IRequestHandler requestHandler)
            : base(transport, display, packetValidator, requestHandler)
        {
            // Zero removes any pause between initialization commands for this device.
            MsDelayBetweenInitializationCommands = 0;
		    veriFoneFormAgentFileHelper = new VeriFoneFormAgentFileHelper(this.requestHandler);
	    }

		protected override byte[] GetAllowPartialNameBytes(EmvRidConfiguration emvRidConfiguration, EmvAidConfiguration emvAidConfiguration)
        {
			// Status is 1 only when the RID sets the application selection indicator and the AID
			// has a non-empty PIX; any other combination gives 2, so an indicator of true with an
			// empty PIX yields 2.
			var allowPartialNameStatus = emvRidConfiguration.ApplicationSelectionIndicator && !string.IsNullOrEmpty(emvAidConfiguration.Pix) ? 1 : 2;
			var allowPartialNameBytes = allowPartialNameStatus.GetBytes(false);
			return allowPartialNameBytes;
		}

        /// <summary>
        /// Each step awaits the previous one, so timeouts are set before the base configuration
        /// sends its commands and the preferred AID file is uploaded last.
        /// </summary>
        public async override Task ConfigEmvAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid, IPinPadEmvContract contract)
        {
            // Set User Interaction Timeouts
            await ConfigureEmvUserInteractionTimeoutsAsync(configurationBeginningEventArgs, requestGuid);
            
            await base.ConfigEmvAsync(configurationBeginningEventArgs, requestGuid, contract);

            // Set Remove Card Timer
            await ConfigureRemoveCardTimeoutAsync(FormAgentXpiRemoveCardTimerValue, requestGuid);

            // Set Card Brand Kernel Version Flags
            await SetCardBrandKernelVersionAsync(requestGuid);

            // Create a Preferred AID file on device and use it to prioritize which AID should be used first

            await CreatePreferredAidFileOnDevice(configurationBeginningEventArgs, requestGuid);
        }

        private async Task<bool> CreatePreferredAidFileOnDevice(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            // Only the Debit and GlobalDebit preferences produce a file; any other value returns
            // false before anything is built or sent to the device.
            if (configurationBeginningEventArgs.PreferredAid != (int)PreferredAIDOptions.Debit &&
                configurationBeginningEventArgs.PreferredAid != (int)PreferredAIDOptions.GlobalDebit)
            {
                return false;
            }

            Log.Debug("VerifoneXPI configuring Preferred AID", requestGuid);

            List<string> debitAidList = new List<string>();
            List<string> globalDebitAidList = new List<string>();
            List<string> allAidList = new List<string>();
            List<string> finalAidList = new List<string>();

            foreach (var rid in configurationBeginningEventArgs.EmvConfiguration.RidConfigurations)
            {
                foreach (var aid in rid.AidConfigurations)
                {
                    // The full AID is the RID followed by the PIX string, so an AID entry with an
                    // empty PIX contributes the RID alone.
                    string aidString = rid.Rid + aid.Pix;

                    if (configurationBeginningEventArgs.PreferredAid == (int)PreferredAIDOptions.GlobalDebit)
                    {
                        // Only AIDs that the matching EmvUtility check recognises are kept; all
                        // others are left out of the preferred list.
                        if (EmvUtility.IsGlobalDebitAid(aidString))
                        {
                            globalDebitAidList.Add(aidString);
                        }
                    }
                    else if (configurationBeginningEventArgs.PreferredAid == (int) PreferredAIDOptions.Debit)
                    {
                        if (EmvUtility.IsDebitAid(aidString))
                        {
                            debitAidList.Add(aidString);
                        }
                    }
                    else
                    {
                        allAidList.Add(aidString);
                    }
                }
            }

            var assembly = Assembly.GetExecutingAssembly();
            var codeBase = assembly.CodeBase;
            var uri = new UriBuilder(codeBase);
            // CodeBase is a URI, so its path is unescaped before use; a space encoded as %20
            // becomes a real space in the directory name.
            var path = Uri.UnescapeDataString(uri.Path);

            var finfo = new FileInfo(path);
            // The file is written next to the executing assembly; a null directory leaves just the
            // backslash and the file name.
            var diskPath = finfo.Directory?.ToString() + "\\" + "PreferredAIDs.INI";

            VeriFoneIniFileBuilder builder =new VeriFoneIniFileBuilder(diskPath);

            // Key numbers start at 1 and rise by one per AID.
            var aidCount = 1;

            if (configurationBeginningEventArgs.PreferredAid == (int)PreferredAIDOptions.GlobalDebit)
            {
                finalAidList.AddRange(globalDebitAidList);
                finalAidList.AddRange(allAidList);
            }
            else if (configurationBeginningEventArgs.PreferredAid == (int)PreferredAIDOptions.Debit)
            {
                finalAidList.AddRange(debitAidList);
                finalAidList.AddRange(allAidList);
            }
            else
            {
                finalAidList.AddRange(allAidList);
                finalAidList.AddRange(debitAidList);
            }

            foreach (var aid in finalAidList)
            {
                // Each AID becomes a numbered key in the PreferredAIDs section, so two debit AIDs
                // give PAID1 and PAID2 in list order, which is the priority order written to the
                // device.
                builder.Write("PAID" + (aidCount++), aid, "PreferredAIDs");
            }
            // The file is reopened after the builder writes it and is streamed to the device under
            // the same name; the using block closes it once the upload finishes.
            using (var fstream = File.Open(diskPath, FileMode.Open))
            {
                await veriFoneFormAgentFileHelper.FileWriteAsync("PreferredAIDs.INI", fstream, true, requestGuid);
            }
            return true;
        }

        private async Task ConfigureEmvUserInteractionTimeoutsAsync(ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            var timeoutsConfig = new VerifoneXpiPinPadEmvTimeoutsConfig(requestHandler);
            // The user input timeout from the configuration event is passed to the XPI timeouts
            // helper.
            await timeoutsConfig.ConfigureUserInteractionTimeoutsAsync(requestGuid, configurationBeginningEventArgs.UserInputTimeout);
        }

        /// <summary>
        /// Remove card timer value, sent after the base EMV configuration.
        /// </summary>
        private const int FormAgentXpiRemoveCardTimerValue = 58000;
    }
}
