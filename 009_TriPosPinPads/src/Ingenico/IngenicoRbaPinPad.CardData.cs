namespace TriPos.PinPads.Ingenico
{
	using System;
	using System.Collections;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Threading.Tasks;
	using BeginningEvents;
	using Common;
	using Exceptions;
	using Shared;
	using Shared.Common;
	using Shared.Extensions;
	using Shared.Logging;
	using Shared.Resources;
	using Transport;
	using System.Runtime.CompilerServices;

	using System.Threading;

	/// <summary>
	/// The Ingenico Rba PinPad class.
	/// </summary>
	public partial class IngenicoRbaPinPad : PinPad
	{
		private const char FieldSeparator = PinPadTransport.FsChar;

		/// <summary>
		/// Setup the pin pad to read a card.
		/// </summary>
		/// <param name="getCardEntryBeginningEventArgs">The get card beginning event args.</param>
		/// <returns>Returns the get card beginning event args for a keyed card entry.</returns>
		protected virtual async Task<GetKeyedCardEntryBeginningEventArgs> SetupCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
		{
			// The value "1" is kept when manual entry is allowed and a security code prompt is
			// set. The value must match the string format that GetConfigurationAsync returns, or
			// the reconfigure branch runs on every call.
			var displayEnterCardConfig = "1";
			// When the incoming args are not keyed-entry args, a Skip instance is returned, so
			// callers always get a non-null result.
			var getKeyedCardEntryBeginningEventArgs = getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip);

			// set the reader config based on if manual entry is supported and allowed and if a security code entry is required.
			// config options "Display Type", "0019 0029", "0007 0029"
			// external - "No Card"
			// internal - "Insert chip, swipe magstripe, or tap contactless."
			// swipe - "Swipe chip or magstripe."
			// insert - "Insert chip

			// check the bitwise enum
			if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.Keyed) == 0)
			{
				displayEnterCardConfig = "0"; // external
			}
			else if (string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt))
			{
				displayEnterCardConfig = "2"; // swipe - no keyed security code entry support
			}

			Log.Info("IngenicoRBA or IngenicoUPP, getting keyed card entry options");			
			var displayEnterCardConfigActual = await this.pinPadConfiguration.GetConfigurationAsync("0007_0029").ConfigureAwait(false);
			// The device is reconfigured only when the stored value differs, so that taking the
			// device offline, which is needed for a configuration write, is avoided on each
			// transaction.
			if (displayEnterCardConfig != displayEnterCardConfigActual)
			{
				await this.OfflineAsync().ConfigureAwait(false);
				// If a chip card is still inserted when the device goes offline, the card must
				// come out before the configuration can change; otherwise the transaction fails
				// here.
				if (WaitForCardToBeRemoved)
				{
					var cardRemoved = await this.WaitForChipCardToBeRemovedAsync(this.UserInputTimeout, false).ConfigureAwait(false); ;
					if (!cardRemoved)
					{
						throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailedCardInserted);
					}
				}

				Log.Info("IngenicoRBA or IngenicoUPP, setting keyed card entry options");
				await this.pinPadConfiguration.SetConfigurationAsync("0007_0029", displayEnterCardConfig).ConfigureAwait(false);
			}

			return getKeyedCardEntryBeginningEventArgs;
		}

		/// <summary>
		/// The set transaction type.
		/// </summary>
		/// <param name="transactionType">
		/// The transaction type.
		/// </param>
		/// <returns>
		/// The <see cref="Task"/>.
		/// </returns>
		protected Task SetTransactionType(TransactionType transactionType)
		{
			// The message starts with the "14." command, followed by a two-digit type code. Any
			// type other than Refund or Debit is sent as "01".
			var message = new StringBuilder("14.");
			switch (transactionType)
			{
				case TransactionType.Refund:
					message.Append("03");
					break;
				case TransactionType.Debit:
					message.Append("02");
					break;
				default:
					message.Append("01");
					break;
			}

			return this.WritePacketAsync(message.ToString());
		}

		/// <summary>
		/// Gets the card data from a swiped card transaction.
		/// </summary>
		/// <param name="trackData">
		/// The track data.
		/// </param>
		/// <returns>
		/// The <see cref="Task"/> of <see cref="CardData"/>.
		/// </returns>
		public virtual async Task<CardData> GetSwipedCardDataAsync(string trackData)
		{
			// The same separator character is used as in the keyed path. The null-conditional leaves
			// fields null for null input, which the guard below rejects.
			var fields = trackData?.Split(FieldSeparator);
			if (fields.IsEmptyOrNull() || fields.Length < 2)
			{
				throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA  card data response data has to few fields count=" + fields?.Length);
			}

			var commonCardData = await this.GetCommonCardDataAsync().ConfigureAwait(false);
			CardData returnValue = null;

			// Track 2 is handled before track 1, so its choice of plain or encrypted data fixes
			// the type of the result. A plain track 1 on an encrypted track 2 result would throw
			// at the cast below. An encrypted track 1 on a plain result is silently dropped by the
			// type check.
			if (!string.IsNullOrWhiteSpace(fields[1]))
			{
				var track2Fields = fields[1].Split(':');
				if (track2Fields.Length < 2)
				{
					returnValue = new SwipedCardData { Track2 = fields[1] };
				}
				else
				{
					returnValue = new EncryptedSwipedCardData
					{
						EncryptedTrack2 = track2Fields[0],
						EncryptedTrack2Ksn = track2Fields[1],
						Encryption = CardDataEncryption.Ingenico_TDES_DUKPT,
						MaskedTrack2 = commonCardData.AccountNumber + "=" + commonCardData.ExpirationDate + commonCardData.ServiceCode
					};
				}
			}

			if (!string.IsNullOrWhiteSpace(fields[0]))
			{
				var track1Fields = fields[0].Split(':');
				if (track1Fields.Length < 2)
				{
					if (returnValue == null)
					{
						returnValue = new SwipedCardData();
					}

					// This cast relies on returnValue being a SwipedCardData; it throws
					// InvalidCastException if track 2 produced a different type.
					var swipedCardData = (SwipedCardData)returnValue;
					swipedCardData.Track1 = fields[0];
				}
				else
				{
					if (returnValue == null)
					{
						returnValue = new EncryptedSwipedCardData();
					}

					if (returnValue is EncryptedSwipedCardData encryptedSwipedCardData)
					{
						encryptedSwipedCardData.EncryptedTrack1 = track1Fields[0];
						encryptedSwipedCardData.EncryptedTrack1Ksn = track1Fields[1];
						encryptedSwipedCardData.Encryption = CardDataEncryption.Ingenico_TDES_DUKPT;
						// The masked track 1 uses the usual "^" separators between account, name
						// and expiry plus service code.
						encryptedSwipedCardData.MaskedTrack1 = commonCardData.AccountNumber + "^" + commonCardData.TrackOneName + "^" +
															   commonCardData.ExpirationDate + commonCardData.ServiceCode;
					}
				}
			}

			// This returns null when both track fields are blank.
			return returnValue;
		}

		/// <summary>
		/// Gets the card data from a keyed card transaction.
		/// </summary>
		/// <param name="trackData">
		/// The track data.
		/// </param>
		/// <param name="getKeyedCardEntryBeginningEventArgs">
		/// The get keyed card entry beginning event args.
		/// </param>
		/// <returns>
		/// The <see cref="Task"/> of <see cref="CardData"/>.
		/// </returns>
		private async Task<CardData> GetKeyedCardDataAsync(string trackData, GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs)
		{
			// check if pin pad supports card data encryption
			var cardDataEncryption = await this.pinPadConfiguration.GetConfigurationAsync(ConfigIdCardDataEncryption).ConfigureAwait(false);

			var fields = trackData.Split(FieldSeparator);
			if (fields.Length < 2)
			{
				throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP card data response has too few fields count=" + fields.Length);
			}

			var commonCardData = await this.GetCommonCardDataAsync().ConfigureAwait(false);
			CardData returnValue = null;

			// the clear or encrypted data is located in field 1 for keyed manual entry and field 3 for swiped entry
			// which is usually configuration dependent - ["0019","0011"] = 7,1
			if (!string.IsNullOrWhiteSpace(fields[1]))
			{
				var track2Fields = fields[1].Split(':');
				if (track2Fields.Length < 2)
				{
					// A value without a colon is treated as clear keyed data in the form
					// account=expiry[=security code]. For example, "4111...=2512=123" gives three
					// parts, and the third part is the security code.
					track2Fields = fields[1].Split('=');
					if (track2Fields.Length < 2)
					{
						throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP swiped card data invalid clear keyed data");
					}

					returnValue = new KeyedCardData
					{
						AccountNumber = track2Fields[0],
						ExpirationDate = track2Fields[1],
						SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.NotProvided
					};

					if (track2Fields.Length > 2)
					{
						((KeyedCardData)returnValue).SecurityCode = track2Fields[2];
						((KeyedCardData)returnValue).SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.NotOnCard;
					}
				}
				else
				{
					returnValue = new EncryptedKeyedCardData
					{
						EncryptedData = track2Fields[0],
						EncryptedDataKsn = track2Fields[1],
						Encryption = CardDataEncryption.Ingenico_TDES_DUKPT,
						ExpirationDate = commonCardData.ExpirationDate,
						MaskedAccountNumber = commonCardData.AccountNumber,
						SecurityCodeNotPresentReason = string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt) ? SecurityCodeNotPresentReason.NotProvided : SecurityCodeNotPresentReason.NotOnCard
					};
				}
			}

			// encrypted data goes in the position (3) if configuration indicates to send data encrypted otherwise (1) 
			// For IngenicoUPP device, ignore configuration since the response is encrypted 
			if (fields.Length > 2 && !string.IsNullOrWhiteSpace(fields[2]))
			{
				var track3Fields = fields[2].Split(':');
				// Four or more colon-separated parts are required here, since index 3 is read for
				// the data. The KSN comes first in this layout, unlike the field 1 layout where it
				// comes second.
				if (track3Fields.Length > 3)
				{
					// When field 2 holds encrypted data it replaces whatever was built from field
					// 1, so field 2 takes precedence.
					returnValue = new EncryptedKeyedCardData
					{
						EncryptedData = track3Fields[3],
						EncryptedDataKsn = track3Fields[0],
						Encryption = cardDataEncryption == CardDataEncryptionTdesDukpt ? CardDataEncryption.TdesDukpt : CardDataEncryption.Ingenico_Aes_Dukpt,
						ExpirationDate = commonCardData.ExpirationDate,
						MaskedAccountNumber = commonCardData.AccountNumber,
						SecurityCodeNotPresentReason = string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt) ? SecurityCodeNotPresentReason.NotProvided : SecurityCodeNotPresentReason.NotOnCard
					};
				}
			}

			// This returns null when neither field 1 nor field 2 yields usable data.
			return returnValue;
		}

		/// <summary>
		/// Gets common card data.
		/// </summary>
		/// <returns>
		/// The <see cref="Task"/> of <see cref="CommonCardData"/>.
		/// </returns>
		protected async Task<CommonCardData> GetCommonCardDataAsync()
		{
			var commonCardData = new CommonCardData();

			Log.Info("IngenicoRBA or IngenicoUPP, card entry getting account number");
			// These four variables are read one after another over the transport, so each card
			// read costs four round trips. Their results feed the masked track and account values
			// built by the callers.
			commonCardData.AccountNumber = await this.GetVariableAsync(398).ConfigureAwait(false);

			Log.Info("IngenicoRBA or IngenicoUPP, card entry getting track 1 name");
			commonCardData.TrackOneName = await this.GetVariableAsync(399).ConfigureAwait(false);

			Log.Info("IngenicoRBA or IngenicoUPP, card entry getting expiration date");
			commonCardData.ExpirationDate = await this.GetVariableAsync(400).ConfigureAwait(false);

			Log.Info("IngenicoRBA or IngenicoUPP, card entry getting service code");
			commonCardData.ServiceCode = await this.GetVariableAsync(394).ConfigureAwait(false);

			return commonCardData;
		}

		/// <summary>
		/// The get fleet service indicator async.
		/// </summary>
		/// <param name="isFleetEnabled">
		/// The is fleet enabled.
		/// </param>
		/// <returns>
		/// The <see cref="Task"/>.
		/// </returns>
		protected virtual async Task<string> GetFleetServiceIndicatorAsync(bool isFleetEnabled)
		{
			// Fleet values are read only from UPP devices with fleet enabled; every other case
			// returns an empty string, never null.
			if (this.IsUppDevice() && isFleetEnabled)
			{
				Log.Info("IngenicoUPP getting Fleet Service Indicator");
				var fleetServiceIndicator = await this.GetVariableAsync(430).ConfigureAwait(false);
				return fleetServiceIndicator;
			}

			return string.Empty;
		}

		/// <summary>
		///  The get fleet technology indicator async.
		/// </summary>
		/// <param name="isFleetEnabled">
		/// The is fleet enabled.
		/// </param>
		/// <returns>
		/// The <see cref="Task"/>.
		/// </returns>
		protected virtual async Task<string> GetFleetTechnologyIndicatorAsync(bool isFleetEnabled)
		{
			if (this.IsUppDevice() && isFleetEnabled)
			{
				Log.Info("IngenicoUPP getting Fleet Technology Indicator");
				var fleetTechnologyIndicator = await this.GetVariableAsync(432).ConfigureAwait(false);
				return fleetTechnologyIndicator;
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Gets fleet PDSeqNumber for IngenicoUPP device
		/// </summary>
		/// <param name="isFleetEnabled">The is fleet enabled.</param>
		/// <returns>The fleet PDSeqNumber, or an empty string.</returns>
		public override async Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false)
		{
			if (this.IsUppDevice() && isFleetEnabled)
			{
				Log.Info("IngenicoUPP getting Fleet PDSeqNumber");
				var iccPdSeqNumber = await this.GetVariableAsync(431).ConfigureAwait(false);
				return iccPdSeqNumber;
			}

			return string.Empty;
		}

		/// <summary>
		/// Determines whether the method is present in the Cvm performed object.
		/// </summary>
		/// <param name="cvmPerformed">The CVM performed object.</param>
		/// <returns>True or False</returns>
		private bool CvmPerformedIncludesSignature(CvmPerformed cvmPerformed) => 
			(cvmPerformed & CvmPerformed.Signature) == CvmPerformed.Signature;

		/// <summary>
		/// Filters the list of required tags
		/// </summary>
		/// <param name="requiredTags">RequiredTags</param>
		/// <param name="tags">tags</param>
		/// <returns>List of EmvTags</returns>
		private IEnumerable<EmvTag> FilterRequiredTags(IEnumerable<EmvTag> requiredTags, TlvCollection tags)
		{
			return requiredTags.Where(requiredTag => !tags.ContainsKey(requiredTag)).ToList();
		}

		protected virtual async Task CheckContactlessFinalizedTrack(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs,
			FinalizedTransactionData returnValue)
		{
			await this.SendEmvAuthorizationConfirmationAsync(finalizeTransactionEventArgs.ResponseTags,
				finalizeTransactionEventArgs.ProcessedOnline, finalizeTransactionEventArgs.Approved,
				finalizeTransactionEventArgs.CardDataEntryMethod).ConfigureAwait(false);

			var tagDataResponse = await this.GetEmvResponseWithTagsAsync(
				new[] { EmvResponseWithTagsType.AuthorizationConfirmation },
				NonUserInputTimeout,
				finalizeTransactionEventArgs.CardDataEntryMethod,
				false).ConfigureAwait(false);

			returnValue.Tags = tagDataResponse.Tags;
			if (finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature)
			{
				await this.PopulateSignatureResult(returnValue, getSignatureEntryBeginningEventArgs).ConfigureAwait(false);
			}

			if (returnValue.Tags.ContainsKey((EmvTag) IngenicoIssuerScriptResults))
			{
				PopulateIssuerScriptResults(returnValue.Tags);
			}
		}

		/// <summary>
		/// Handle the EMV flow suspension if it exists
		/// 
		/// Once a transaction is initiated, under certain circumstances, the EMV flow will end.
		/// For example, if approved online and no script is received. The terminal notifies the 
		/// payment terminal that the flow has ended and will literally be suspended. This method 
		/// wait for that event, then initiates another transaction flow (transaction type will not
		/// matter as we are just going to send and cancel) to end the flow cycle and clear 
		/// everything on the reader. Otherwise, the pin pad will be STUCK in a frozen state.
		/// </summary>
		/// <returns>The <see cref="Task"/>.</returns>
		protected virtual async Task HandleSuspendedEMVFlowAsync(OfflineProcessingResult offlineProcessingResult, BeginningEventArgs beginEventArgs)
		{
			await WaitForEMVFlowSuspensionAsync().ConfigureAwait(false);

			// Cancel the payment flow.
			await this.SendEmvAuthorizationConfirmationAsync(new TlvCollection(), false, false, CardDataEntryMethods.ContactIcc);

			// Reset the pin pad and return a cancelled timeout result.
			await this.ResetAsync().ConfigureAwait(false);
		}

		/// <summary>
		///  Waits until the EMV transaction flow is suspended, when not needed for device returns default response.
		/// </summary>
		/// <returns>The <see cref="Task"/>.</returns>
		protected virtual async Task WaitForEMVFlowSuspensionAsync()
		{
			// Attempt EMV flow suspend only unsolicited status request up to 5 times. 
			// Multiple attempts added because of the way the device behaves unpredictably through 4.10 to 4.16.
			for (int i = 0; i < 5; i++)
			{
				// Auto suspension is been enabled on 23 applications.
				// With this suspension we don't receive the unsolicited status request.
				if (ApplicationVersion == "230c" ||
				    ApplicationVersion == "23.0.44.0005" ||
				    ApplicationVersion == "23iG" ||
				    ApplicationVersion == "23.50.16.0001")
				{
					await Task.Delay(1000);
					break;
				}

				// Each attempt waits up to NonUserInputTimeout, so the worst case is five
				// timeouts. If no "1" status arrives, the loop simply ends without an error.
				var response = await this.Transport.ReadPacketAsync(NonUserInputTimeout, true).ConfigureAwait(false);
				var responseEmvFlowSuspended = ReadStatusMessage(
					StatusRequestEmvFlowSuspendedIndex, 
					1,
					true,
					response);

				// If EMV flow suspended response is received, then break out of the loop.
				if (string.Equals(responseEmvFlowSuspended, "1"))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Updating Issuer script results so that POS 7.1 can process it 
		/// </summary>
		/// <param name="tags">The TLV tags to update.</param>
		protected static void PopulateIssuerScriptResults(TlvCollection tags)
		{
			// The indexer throws if the tag is missing; callers check ContainsKey first.
			byte[] value = tags[(EmvTag)IngenicoIssuerScriptResults];
			tags.Add(new KeyValuePair<EmvTag, byte[]>((EmvTag)Shared.Common.EmvTag.IssuerScriptResults, value));
			tags.Remove((EmvTag)IngenicoIssuerScriptResults);
		}

		/// <summary>
		/// The send initiate EMV transaction command.
		/// </summary>
		/// <returns>
		/// The <see cref="Task"/>.
		/// </returns>
		internal async Task SendInitiateEmvTransactionAsync()
		{
			// emv transaction initiation
			// 33.00.rr[.srcl]FStr2FsStr3FsStr4FsStr5FsStr6
			// Str1 = rr - request (first time 00)
			// Str2 = Transaction Secure Device Id
			// Str3 = Cash Back Amount
			// Str4 = Kiosk Mode Prompts
			// Str5 = Flow Suspend Step(s)
			// Str6 = Language Code, ISO4217
			// For more see "SC550 Ped OEM API Programming"
			var message = new StringBuilder("33.00.");
			// The 33.00 fields in order: request code "00", then the digit 0 for the device id
			// setting, then the digit 0 for cashback, followed by empty fields separated by FS.
			// The layout must match the device's expected field count.
			message.Append("00"); // str1
			message.Append(0); // str2 0 = Disabled, 1 = Enabled, 2 = Required
			message.Append(0); // str3 // cash back amount, must be optional
			message.Append(PinPadTransport.StringFs); // str3
			message.Append(PinPadTransport.StringFs); // str4

			// str5
			this.EmvTransactionInitiationMessageSuspendStepList = this.EmvTransactionInitiationMessageSuspendSteps();
			message.Append(this.EmvTransactionInitiationMessageSuspendStepList);

			message.Append(PinPadTransport.StringFs); // str6
			message.Append(PinPadTransport.StringFs); // str7
			message.Append(PinPadTransport.StringFs); // str8

			// The minimum length is eight characters, covering the "33.00." prefix and the
			// two-digit status that is checked below.
			int minimumEmvTransactionInitiationResponseLength = "33.00.".Length + "00".Length;
			var response = await this.WriteReadPacketAsync(message.ToString(), this.UserInputTimeout).ConfigureAwait(false);
			if (response.Length < minimumEmvTransactionInitiationResponseLength)
			{
				throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.00. response length=" + response.Length);
			}

			var responseAscii = response.ToAsciiString();
			if (!responseAscii.StartsWith("33.00."))
			{
				throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailed + " : IngenicoRBA or IngenicoUPP 33.00. response type=" + responseAscii);
			}

			var status = responseAscii.Substring("33.00.".Length, "00".Length);
			if (status != "00")
			{
				throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 33.00. status code=" + status);
			}
		}
		
		/// <summary>
		/// The 33.00 initiate EMV transaction command.
		/// </summary>
		/// <param name="requestedCashbackAmount">
		/// The requested cash back amount.
		/// </param>
		/// <param name="allowDebit">Determines whether to allow Debit AIDs</param>
		/// <param name="transactionType">The transaction type - Credit/Debit/Refund</param>
		/// <param name="isCreditOnly">Determines whether the device needs to be forced to ignore Debit transactions when not necessary</param>
		/// <param name="allowedPaymentTypes">The payment types allowed for the transaction.</param>
		/// <param name="unSupportedPaymentTypeMsg">The message displayed when no allowed payment type is on the card.</param>
		/// <returns>
		/// The <see cref="Task"/>.
		/// </returns>
		private async Task InitiateEmvTransactionAsync(decimal requestedCashbackAmount, bool? allowDebit, TransactionType transactionType, bool isCreditOnly, PaymentType[] allowedPaymentTypes, string unSupportedPaymentTypeMsg)
		{
			ExternalAidSettingOnDevice = await pinPadConfiguration.GetConfigurationAsync(ExternalAidSelectionConfiguration);
			bool isExternalAidSelectionEnabledOnDevice = this.ExternalAidSettingOnDevice == "1";
			// External AID selection is forced off for the IUC285 model, and the cached setting is
			// updated so the branch below is skipped.
			if(isExternalAidSelectionEnabledOnDevice && this.Model.ToUpper() == "IUC285")
			{
				// Disabling External Aid Selection, since this model doesn't support external aid selection.
				// If the Ext Aid selection is enabled on this device, the flow gets hanged.
				await pinPadConfiguration.SetConfigurationAsync(ExternalAidSelectionConfiguration, "0").ConfigureAwait(false);
				ExternalAidSettingOnDevice = "0";
			}
			await this.SendInitiateEmvTransactionAsync();

			var isDebitSupported = IsDebitSupported;
			var strictPaymentType = PaymentType.Unspecified;
			// For refunds, debit is limited by IsDebitRefundSupported and allowDebit is ignored. A
			// single allowed payment type becomes strict, and an allowed Debit type re-enables
			// debit even for refunds.
			if (transactionType == TransactionType.Refund)
			{
				if (IsDebitSupported)
				{
					isDebitSupported = IsDebitRefundSupported;
				}
			}
			else if (allowDebit != null)
			{
				isDebitSupported = allowDebit.Value;
			}

			if (allowedPaymentTypes != null && allowedPaymentTypes.Length > 0)
			{
				if (allowedPaymentTypes.Length == 1)
				{
					strictPaymentType = allowedPaymentTypes.FirstOrDefault();
				}

				if (allowedPaymentTypes.Contains(PaymentType.Debit))
				{
					isDebitSupported = true;
				}
			}

			if (isExternalAidSelectionEnabledOnDevice && !this.Model.ToUpper().Equals("IUC285"))
			{
				var emvtag = string.Empty;
				var filteredAidList = new List<string>();
				// Read the response of 33.00 - Initiate EMV transaction
				var aidsOnCard = await this.ReadPacketAsync(NonUserInputTimeout, true);

				// A leftover response from a previous transaction is consumed here so that it does
				// not get mistaken for this transaction's AID list.
				if (aidsOnCard != null && aidsOnCard.ToAsciiString().StartsWith(EmvAuthorizationConfirmationResponse) && !aidsOnCard.ToAsciiString().Contains(ErrorResponseCodeCardNotSupported))
				{
					// Card unsuccessful last transaction fix.
					// If last transaction still on progress state and new transaction was started.
					// Then this new transaction gets the response for last transaction
					// So this last transaction response should be handled before the new requested transaction.
					// Last Transaction response: '33.05.'
					await this.GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(aidsOnCard, IsUppDevice());
				}

				// Waiting for the EMV flow suspended response
				await this.WaitFor33EMVFlowSuspendedResponse().ConfigureAwait(false);

				// Fetch the list of Aids
				var aidDetails = GetAidsFromExternalAidList(aidsOnCard);

				if (aidDetails.Count == 0)
				{
					throw new PinPadException(PinPadErrorCode.CandidateListEmpty, "IngenicoRBA card doesn't have AID");
				}

				if (IsDisplayCustomAidScreen || isCreditOnly || !isDebitSupported || strictPaymentType != PaymentType.Unspecified)
				{
					if (isCreditOnly || !isDebitSupported || strictPaymentType == PaymentType.Credit)
					{
						// AIDs are filtered by exact label, so "Debit" and "Credit" must match the
						// labels the device reports.
						aidDetails.RemoveAll(aid => aid.Label == "Debit");
					}

					if (strictPaymentType == PaymentType.Debit)
					{
						aidDetails.RemoveAll(aid => aid.Label == "Credit");
					}

					// An empty list is an error only under a strict payment type; otherwise
					// selection proceeds with the empty list.
					if (aidDetails.Count == 0 && strictPaymentType != PaymentType.Unspecified)
					{
						this.DisplayTimedMessageAsync(unSupportedPaymentTypeMsg, 1000, false).GetAwaiter().GetResult();
						throw new PinPadException(TransactionFlowStatus.NotSupported, ExceptionMessages.ConfigurationNotAllowsPaymentTypes);
					}

					// Candidate selection which invokes the custom AID screen for user to choose
					if (IsDisplayCustomAidScreen)
					{
						emvtag = this.ExternalAidSelectionCustomForm(aidDetails, requestedCashbackAmount);
					}

					// Candidate selection handled from EVA based on client payment method like credit/debit
					if (string.IsNullOrEmpty(emvtag) && aidDetails.Any())
					{
						foreach (var aidValue in aidDetails)
						{
							// Will parse it in POS PinPad Extensions
							filteredAidList.Add(string.Format("{0}:00{1}:h{2}", "T4F", aidValue.Length, aidValue.Value));
						}
					}
				}

				// AID selection
				await this.ExternalAidSelection(emvtag, filteredAidList).ConfigureAwait(false);
			}
			// Give a delay to send the amount command
			await Task.Delay(this.DefaultDelay).ConfigureAwait(false);
		}

		/// <summary>
		/// The GetEmvCardLanguagePreference.
		/// </summary>
		/// <param name="response"> The response. </param>
		private void GetEmvCardLanguagePreference(string response)
		{
			// Nothing changes when the tag is absent, so the previous LanguagePreference stays in
			// effect.
			if (response.Contains("T5F2D"))
			{
				var position = response.IndexOf("T5F2D", StringComparison.Ordinal);
				// A marker found at position zero is treated like a malformed response and falls
				// back to English rather than being parsed.
				if (position > 0)
				{
					var tagLength = response.SafeSubstring((position + 6), 2);
					// The tag length sits six characters past the start of the "T5F2D" marker and
					// the value four characters after that; int.Parse throws if those two
					// characters are not digits.
					var emvCarddata = response.SafeSubstring((position + 10), int.Parse(tagLength));
					// The value is read two characters at a time, and the first code that is "en"
					// or "fr" wins, so a card listing several languages gets the first supported
					// one in its order. If neither appears, LanguagePreference keeps whatever
					// value it had before.
					for (var i = 0; i < emvCarddata.Length; i += 2)
					{
						var language = emvCarddata.Substring(i, 2);
						if (language.Equals("en"))
						{
							this.LanguagePreference = "en";
							break;
						}

						if (language.Equals("fr"))
						{
							// EMV card Priority 
							this.LanguagePreference = "fr";
							break;
						}
					}
				}
				else
				{
					this.LanguagePreference = "en";
				}

				Log.Info($"Card language preference is {this.LanguagePreference}");
			}
		}

		/// <summary>
		/// Gets the EMV transaction trigger message suspend step list
		/// </summary>
		/// <returns>One or more of the following concatated together:
		/// L - List EMV tags
		/// C - Auth complete request
		/// U - Check for status update
		/// N - Online authorization request
		/// G - Generate cryptogram
		/// E - Scripts available
		/// F - Script results available</returns>
		protected virtual string EmvTransactionInitiationMessageSuspendSteps()
		{
			// Only the status update step "U" is requested, and this method also stores it on the
			// instance as a side effect.
			this.EmvTransactionInitiationMessageSuspendStepList = "U";
			return this.EmvTransactionInitiationMessageSuspendStepList;
		}
	}	
}
