namespace TriPos.PinPads.Ingenico.UPPDevice
{
	using System;
	using System.Collections.Specialized;
	using System.Threading.Tasks;

	using TriPos.PinPads.BeginningEvents;
	using TriPos.PinPads.Configuration;
	using TriPos.PinPads.Exceptions;
	using TriPos.PinPads.Transport;
	using TriPos.Shared.Common;
	using TriPos.Shared.Configuration;
	using TriPos.Shared.Logging;
	using TriPos.Shared.Utilities;

	/// <summary>Class responsible for configuring EMV variables/contact and contactless related variables</summary>
	public class IngenicoUppPinPadEmvConfig : IngenicoPinPadEmvConfig
	{
		/// <summary>
		/// Element contact step to control the behavior of the transaction. Set s step u to disable contact less and force contact. 0008_0012=r
		/// </summary>
		private const string ContactLessSuspenedStep = "0008_0012";

		/// <summary>
		/// Element contact step to control the behavior of the transaction. Set s step u to disable
		/// contact less and force contact. 0008_0012=r
		/// </summary>
		private const string ContactLessSuspenedStepValueu = "u";

		/// <summary>
		/// Element contact less quick chip to control the quick chip behavior of the transaction. Set
		/// 0008_0024 to 1 to disable quick chip and use contact stripe 0008_0024
		/// </summary>
		private const string ContactLessQuickChip = "0008_0024";

		/// <summary>Quick chip enable value.</summary>
		private const string ContactLessQuickChipEnableValue = "1";

		/// <summary>Quick chip disable value.</summary>
		private const string ContactLessQuickChipDisableValue = "0";

		/// <summary>Element its use to enable quick chip.</summary>
		private const string EMV_QuickChip = "0019_0021";

		/// <summary>Quick chip enable value.</summary>
		private const string EMV_QuickChipValue = "0";

		/// <summary>Element to allow modification when the pin pad in not taking emv contact/contactless.</summary>
		private const string AllowCvmModification = "0019_0009";

		/// <summary>Allowed the modification of the CVM result.</summary>
		private const string AllowCvmModificationValue = "1";

		/// <summary>Allowed the modification of the CVM result.</summary>
		private const string DoNotAllowCvmModificationValue = "0";

		/// <summary>Element to change the CVM result when the pin pad in not taking emv contact/contactless.</summary>
		private const string CvmModificationMode = "0019_0026";

		/// <summary>Change the CVM result base on the pan value.</summary>
		private const string CvmModificationModeAfterPan = "1";

		/// <summary>The configuration auto reboot</summary>
		private const string ConfigAutoReboot = "0007_0045";

		/// <summary>Auto reboot enabled setting value</summary>
		private const string enabledAutoReboot = "2";

		/// <summary>The forms version configuration</summary>
		private const string FormsVersionConfig = "0014_0025";

		/// <summary>Initializes a new instance of the <see cref="IngenicoUppPinPadEmvConfig" /> class.</summary>
		/// <param name="transport">The transport.</param>
		public IngenicoUppPinPadEmvConfig(IPinPadTransport transport)
			: base(transport)
		{
		}

		/// <summary>Gets the emv configuration format.</summary>
		/// <param name="emvBrand">The emv brand.</param>
		/// <returns></returns>
		protected override string GetEmvConfigFormat(EmvUtility.EmvBrand emvBrand)
		{
			//// Element: 0007_0006, 0007_0007, 0007_0008, 0007_0021, 0007_0024, 0007_0028, 0007_0029, 0007_0045, 0007_0049, 0007_0050, 0007_0051, 0007_0067, 0007_0070
			return "{0,-16} FF {4} {1} {2} 0 0 {5} 0 0 0 0 0 {3} 1 *";
		}

		/// <summary>Configures the emv variables.</summary>
		/// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
		/// <returns></returns>
		protected override OrderedDictionary ConfigureEmvVariables(ConfigurationEvent configurationBeginningEventArgs)
		{
			// Nashville gets three languages, and French selects index 3. A French code with only
			// one supported language still selects index 3.
			var numberOfSupportedLanguages =
				configurationBeginningEventArgs.Processor == ProcessorName.Nashville ? "3" : "1";

			var defaultedLanguageIndex =
				configurationBeginningEventArgs.LanguageCode == LanguageCode.French ? "3" : "1";

			// OrderedDictionary keeps the insertion order, and Add throws on a duplicate key, so
			// no later step may add a key that is already here.
			var emvVariables = new OrderedDictionary
								{
									{ IngenicoPinPadEmvConfig.ConfigIdNumberOfSupportedLanguages, numberOfSupportedLanguages },
									{ IngenicoPinPadEmvConfig.ConfigIdDefaultLanguageIndex, defaultedLanguageIndex },
									{ IngenicoPinPadEmvConfig.ConfigIdBeepVolume, "5" },
									{ IngenicoPinPadEmvConfig.ConfigIdOnDemandMode, "1" },
									{ IngenicoPinPadEmvConfig.ConfigIdAllowOnDemandToCancelOnDemand, "1" },
									{ IngenicoPinPadEmvConfig.ConfigIdSignatureSendMessageWhenReady, "1" },
									{ IngenicoPinPadEmvConfig.ConfigIdSignature_SignatureFormat, "9" },
									{ IngenicoPinPadEmvConfig.ConfigIdSignatureSendMessageType, "1" },
									{ IngenicoPinPadEmvConfig.ConfigIdSignatureBlockSize, SignatureBlockSize },
									{ IngenicoPinPadEmvConfig.ConfigIdSignatureMaximumSize, SignatureMaximumSize },
									{ IngenicoPinPadEmvConfig.ConfigIdAddSourceFieldTo31Response, "1" },
									{ IngenicoPinPadEmvConfig.ConfigIdAddSourceFieldTo23Response, "1" },

									// Element 0007_0040 is used to enable or disable the pin pad's activity indicator graphics as it interacts with the host (i.e. swiping)
									// 1: Enabled
									// 2: Disabled
									{ IngenicoPinPadEmvConfig.ConfigIdDisplayEnterCard, configurationBeginningEventArgs.IsCscSupported ?  "1" : "2" }
								};

			ConfigureEmvVariablesDurationToDisplay(configurationBeginningEventArgs, emvVariables);

			return emvVariables;
		}

		private static void ConfigureEmvVariablesDurationToDisplay(
			ConfigurationEvent configurationBeginningEventArgs,
			OrderedDictionary variables)
		{
			if (configurationBeginningEventArgs.Processor == ProcessorName.Nashville)
			{
				variables.Add(IngenicoUppPinPadEmvConfig.ConfigIdDurationToDisplayOnDemandResults, "2");

				// Adds elements 0007_0034 through 0007_0043. All are set to 0 except 0007_0039,
				// which is set to 30 seconds.
				for (var variableConfigIndex = 34; variableConfigIndex <= 43; variableConfigIndex++)
				{
					if (variableConfigIndex == 39)
					{
						// Duration to Display Login Prompt 30 Sec
						variables.Add("0007_00" + 39, "30");
					}
					else
					{
						variables.Add("0007_00" + variableConfigIndex, "0");
					}
				}
			}
			else
			{
				variables.Add(IngenicoUppPinPadEmvConfig.ConfigIdDurationToDisplayOnDemandResults, "0");
			}
		}

		/// <summary>Configures the automatic reboot variable.</summary>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <param name="variables">The variables.</param>
		/// <returns></returns>
		protected override async Task ConfigureAutoRebootVariable(
			IngenicoPinPadEmvContract ingenicoContract,
			OrderedDictionary variables)
		{
			// The variable is written, and a reboot requested, only when the device value differs,
			// so a device that is already configured skips the reboot.
			var value = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigAutoReboot);

			if (value != enabledAutoReboot)
			{
				variables.Add(ConfigAutoReboot, enabledAutoReboot);
				RebootDevice = true;
			}
		}

		/// <summary>Checks for valid PIN pad p2pe key.</summary>
		/// <param name="requestGuid">The request unique identifier.</param>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <returns></returns>
		/// <exception cref="TriPos.PinPads.Exceptions.PinPadException">Missing P2PE key, cannot proceed with PINpad configuration.</exception>
		protected override async Task CheckForValidPinPadP2peKeyAsync(System.Guid requestGuid, IngenicoPinPadEmvContract ingenicoContract)
		{
			var ksnResult = await this.GetVariableAsync(KsnKeysVariable);

			Log.Debug("Injected KSNs: " + ksnResult, requestGuid);

			// A key counts as present only when the device returns exactly "1".
			ingenicoContract.IsP2peEncryptionKeyInIndex4 = await this.GetVariableAsync(P2peKeyPresenceIndex4Variable) == "1";
			ingenicoContract.IsP2peEncryptionKeyInIndex5 = await this.GetVariableAsync(P2peKeyPresenceIndex5Variable) == "1";

			Log.Debug($"P2PE Key in Index 4: {ingenicoContract.IsP2peEncryptionKeyInIndex4}, P2PE Key in Index 5: {ingenicoContract.IsP2peEncryptionKeyInIndex5}", requestGuid);

			if (!ingenicoContract.IsP2peEncryptionKeyInIndex4 && !ingenicoContract.IsP2peEncryptionKeyInIndex5)
			{
				throw new PinPadException(
					PinPadErrorCode.MissingP2peKey,
					"Missing P2PE key, cannot proceed with PINpad configuration.");
			}
		}

		/// <summary>Checks for eps P2pe.</summary>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <param name="isCanadaProcessor">if set to <c>true</c> [is canada processor].</param>
		/// <returns></returns>
		/// <exception cref="TriPos.PinPads.Exceptions.PinPadException">IngenicoUpp not configured for OnGuard SDE/3DES DUKPT P2PE.</exception>
		protected override async Task CheckForEpsP2PeAsync(IngenicoPinPadEmvContract ingenicoContract, bool isCanadaProcessor)
		{
			var cardDataEncryption = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption);
			// An empty or missing encryption setting skips both the load and the final check, so
			// no exception is raised in that case.
			if (string.IsNullOrWhiteSpace(cardDataEncryption))
			{
				return;
			}

			if (cardDataEncryption != IngenicoPinPadEmvConfig.CardDataEncryptionOnGuardSde
				&& cardDataEncryption != IngenicoPinPadEmvConfig.CardDataEncryptionTdesDukpt)
			{
				// After a mismatch the P2PE package is loaded and the setting is read again; it is
				// not assumed to have changed.
				await this.automaticFileUpdate.LoadP2PeResourceAsync(ingenicoContract, isCanadaProcessor).ConfigureAwait(false);
				cardDataEncryption = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption);
			}

			Log.Info("IngenicoUPP Device Card Data Encryption (19-OnGaurdSDE, 11-TDES DUKPT) Value: " + cardDataEncryption);

			if (cardDataEncryption != IngenicoPinPadEmvConfig.CardDataEncryptionOnGuardSde
				&& cardDataEncryption != IngenicoPinPadEmvConfig.CardDataEncryptionTdesDukpt)
			{
				throw new PinPadException(
					PinPadErrorCode.CardDataEncryptionNotEnabled,
					"IngenicoUpp not configured for OnGuard SDE/3DES DUKPT P2PE.");
			}
		}

		/// <summary>Creates the ingenico PIN pad automatic file update.</summary>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <returns></returns>
		protected override  IngenicoPinPadAutomaticFileUpdate CreateIngenicoPinPadAutomaticFileUpdate(
			IngenicoPinPadEmvContract ingenicoContract)
		{
			IngenicoPinPadAutomaticFileUpdate automaticFileUpdate = new IngenicoUppPinPadAutomaticFileUpdate(
				ingenicoContract.FileDownloader,
				ingenicoContract.PinPadConfiguration);
			return automaticFileUpdate;
		}

		/// <summary>Emvs the contact less variables.</summary>
		/// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <param name="variables">The variables.</param>
		protected override void EMVContactLessVariables(
			ConfigurationEvent configurationBeginningEventArgs,
			IngenicoPinPadEmvContract ingenicoContract,
			OrderedDictionary variables)
		{
			// The delay is multiplied by 10 and truncated. Example: 1.25 becomes "12".
			variables.Add(
				ConfigIdContactlessEventDelay,
				Convert.ToString((int)(configurationBeginningEventArgs.ContactlessEventDelayTime * 10)));
			variables.Add(ContactLessSuspenedStep, ContactLessSuspenedStepValueu);
			variables.Add(
				ContactLessQuickChip,
				configurationBeginningEventArgs.QuickChipEnabled
					? ContactLessQuickChipEnableValue
					: ContactLessQuickChipDisableValue);
			variables.Add(EMV_QuickChip, EMV_QuickChipValue);

			if (configurationBeginningEventArgs.EmvContactlessEnabled)
			{
				// Magstripe-only is written only when EMV contactless is on; the other branches
				// leave it unset.
				variables.Add(ConfigIdEnableMagstripeOnly, "0");

				variables.Add(ConfigIdContactless, "9");
			}
			else if (configurationBeginningEventArgs.ContactlessMsd)
			{
				variables.Add(ConfigIdContactless, "1");
			}
			else
			{
				variables.Add(ConfigIdContactless, "0");
			}
		}

		/// <summary>Fleets the CVM modification variables.</summary>
		/// <param name="configurationBeginningEventArgs">The configuration beginning event arguments.</param>
		/// <param name="ingenicoContract">The ingenico contract.</param>
		/// <param name="variables">The variables.</param>
		/// <returns></returns>
		protected override void FleetCvmModificationVariables(ConfigurationEvent configurationBeginningEventArgs, IngenicoPinPadEmvContract ingenicoContract, OrderedDictionary variables)
		{
			if (configurationBeginningEventArgs.Processor != ProcessorName.Nashville
				&& configurationBeginningEventArgs.IsFleetEnabled
				&& ((IngenicoUppApplicationVersion)ingenicoContract.ApplicationVersion).MajorVersion >= 7)
			{
				variables.Add(AllowCvmModification, AllowCvmModificationValue);
				variables.Add(CvmModificationMode, CvmModificationModeAfterPan);
			}
			else
			{
				// The modification mode is written only when modification is allowed.
				variables.Add(AllowCvmModification, DoNotAllowCvmModificationValue);
			}
		}

		/// <summary>Sets the reboot value.</summary>
		/// <returns></returns>
		protected override void SetRebootValue()
		{
			this.RebootDevice = true;
		}

		internal override async Task SetIdleScreenEmpty(IngenicoPinPadEmvContract ingenicoContract)
		{
			var formsVersion = await ingenicoContract.PinPadConfiguration.GetConfigurationAsync(FormsVersionConfig).ConfigureAwait(false);
			Log.Info($"Forms version retrieved from UPP device: {formsVersion}");

			// Convert.ToInt32 throws on a value that is not numeric. Forms versions below 20 leave
			// the idle screen unchanged.
			if (!string.IsNullOrWhiteSpace(formsVersion) && Convert.ToInt32(formsVersion) >= 20)
			{
				var formEntry = new IngenicoUppFormEntry(this.Transport);
				// An empty message and image make the idle screen come up blank.
				var emptyIdleImageSettings = new PinPadIdleScreenConfig
				{
					Message = string.Empty,
					Image = string.Empty
				};

				TriPos.PinPads.Commands.IPinPadIdle pinPadIdle = new IngenicoUppPinPadIdle(formEntry, emptyIdleImageSettings);
				await pinPadIdle.GoIdleAsync(Guid.NewGuid(), string.Empty).ConfigureAwait(false);
			}
		}
	}
}
