/*
 * Fills the card-processing DTO in place from whatever card data arrived, then classifies the card
 * for payment. ExecuteAsync fixes the order: the transaction-ID path first, an optional
 * non-financial flow, parsing by concrete card-data type, EMV fallback and card logo, a BIN table
 * lookup, and then one of three classification paths (contact chip, contactless chip, or the
 * generic BIN result). Parsing must come before the lookup, because the logo, the lookup and the
 * BIN value all read the AccountNumber that parsing writes. The only shared state is the DTO
 * passed in, and the method always returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <inheritdoc />
    /// <summary>
    /// Processes and parses Card Data. Handles all implemented types of CardData.
    /// </summary>
    public class ProcessCardDataOperation : Operation<IProcessCardDataDto>
    {
        /// <inheritdoc />
        public override Task ExecuteAsync(IProcessCardDataDto data)
        {
            Log.Trace(
                LogMessages.PreProcessCardInfo, 
                request: data);

            // When this returns true, card data is absent and entry mode and BIN flags have
            // already been set from the transaction ID, so all parsing and BIN lookup is skipped.
            // When both card data and transaction ID are missing, the call throws
            // ArgumentNullException instead.
            if (CheckForTransactionIdBasedTransaction(data))
            { 
                return Task.FromResult(0);
            }

            // CardData is known to be non-null here because the null case returned or threw above.
            // The non-financial flow runs only for unencrypted card data on an unattended lane
            // that expects a non-financial sale, and it runs before parsing.
            if (!data.CardData.IsEncrypted && data.NonFinancialExpected && data.IsUnattended)
            {
                var helper = new NonFinancialSaleFlow();
                helper.NonFinancialSale(data);
            }

            // Sets AccountNumber, expiry, service code, cardholder name and EntryMode according to
            // the concrete card-data type. A type matched by none of the branches leaves these
            // fields unchanged.
            ParseCardData(data);

            // The card logo is derived from the account number just parsed, so this block depends
            // on ParseCardData having run. The EMV fallback type is recalculated only for
            // card-sale DTOs that have a lane, using that lane's processor and the logo.
            if (data is IBuildEmvTransactionProcessResponseDto)
            {
                var emvFallBackHelper = new EmvFallbackLogic(); 
                data.CardData.CardLogo = CardLogo.Get(data.AccountNumber);
                if (data is CardSaleTransactionPipelineDto && data.Lane != null)
                {
                    ((CardSaleTransactionPipelineDto) data).EmvFallback = emvFallBackHelper.SetEMVFallbackTypeBasedOnProcessorAndCardType(
                        data.Lane.Config.Host.Processor,
                        data.CardData.CardLogo,
                        ((CardSaleTransactionPipelineDto) data).EmvFallback);
                }
            }

            Log.Debug(
                "Looking up account in standard BIN table.",
                request: data);
            // The lookup is keyed on the parsed account number. A null result means the BIN table
            // has no entry, and the code below handles that case.
            var binEntry = BinTable.Instance(
                data.BinFileName,
                false,
                requestId: data.RequestId).LookupEncryptedAccountNumber(data.AccountNumber);
            // Keeps the first six characters of the account number as the BIN value. Substring
            // requires at least six characters and throws ArgumentOutOfRangeException on a shorter
            // value.
            data.BinValue = data.AccountNumber.Substring(0, 6);

            // Only one of the two chip paths can apply, because each returns false unless CardData
            // has its own ICC type. Returning early here keeps the generic BIN handling below from
            // overwriting the flags and payment type the chip paths set.
            if (SetBinInfoForIccEntry(data, binEntry))
            {
                return Task.FromResult(0);
            }

            if (SetBinInfoForIccContactlessEntry(data, binEntry))
            {
                return Task.FromResult(0);
            }

            // With no BIN entry, the card is left open to several payment types. For example, an
            // unmatched swiped card ends with Debit|Credit|Gift|Ebt, and a contact-ICC entry mode
            // would get only Debit|Credit.
            if (binEntry == null)
            {
                data.Networks = new HashSet<string> { "UNKNOWN" };
                data.BinFlags = BinFlag.DebitCard | BinFlag.CreditCard;

                if(data.EntryMode != TransactionDataEntryModeDto.ContactIcc)
                {
                    data.BinFlags |= BinFlag.GiftCard | BinFlag.Ebt;
                }
            }
            else
            {
                // A BIN entry supplies networks and flags directly, and HasBinEntry records that
                // the classification came from the table.
                data.Networks = binEntry.Networks;
                data.BinFlags = binEntry.BinFlags;
                data.HasBinEntry = true;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns false as soon as card data exists. Otherwise a non-blank TransactionId is
        /// required, or ArgumentNullException is thrown. The method then sets entry mode to Swiped
        /// and maps the payment type to a single BIN flag. Payment types other than the four mapped
        /// ones leave BinFlags untouched.
        /// </summary>
        internal bool CheckForTransactionIdBasedTransaction(IProcessCardDataDto data)
        {
            if (data.CardData != null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(data.TransactionId))
            {
                Log.Debug("No card data was present when trying to process card data and there is no existing track data or transaction ID for the current TransactionData", request: data);
                throw new ArgumentNullException("cardData", "Expected CardData to be present when calling ProcessCardData because no track data or transaction ID is present which would have been populated by the initial request.");
            }

            Log.Debug("No card data is present because most likely a card swipe did not occur. Transaction ID is present in the current transaction data and will be passed onto the host.", request: data);
            data.EntryMode = TransactionDataEntryModeDto.Swiped;

            // A missing payment type defaults to Credit before the mapping. For example,
            // PaymentType None becomes Credit and then BinFlags becomes CreditCard.
            if (data.PaymentType == PaymentType.None)
            {
                data.PaymentType = PaymentType.Credit;
            }

            if (data.PaymentType == PaymentType.Credit)
            {
                data.BinFlags = BinFlag.CreditCard;
            }
            else if (data.PaymentType == PaymentType.Gift)
            {
                data.BinFlags = BinFlag.GiftCard;
            }
            else if (data.PaymentType == PaymentType.Debit)
            {
                data.BinFlags = BinFlag.DebitCard;
            }

            else if (data.PaymentType == PaymentType.Ebt)
            {
                data.BinFlags = BinFlag.Ebt;
            }

            return true;
        }

        /// <summary>
        /// The contactless magnetic-stripe types are parsed as swiped data, as the casts show, so
        /// they are tested before their swiped counterparts. Reordering the branches would label
        /// them Swiped instead of ContactlessMsd.
        /// </summary>
        internal void ParseCardData(IProcessCardDataDto data)
        {
            if (data.CardData is EncryptedContactlessMagneticStripeCardData)
            {
                Log.Debug("Card data is EncryptedContactlessMagneticStripeCardData", request: data);
                ParseEncryptedSwipedCardData((EncryptedSwipedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
            }
            else if (data.CardData is EncryptedSwipedCardData)
            {
                Log.Debug("Card data is EncryptedSwipedCardData", request: data);
                ParseEncryptedSwipedCardData((EncryptedSwipedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.Swiped;
            }
            else if (data.CardData is EncryptedKeyedCardData)
            {
                Log.Debug("Card data is EncryptedKeyedCardData", request: data);
                ParseEncryptedKeyedCardData((EncryptedKeyedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.Keyed;
            }
            else if (data.CardData is ContactlessIccCardData)
            {
                Log.Debug("Card data is ContactlessIccCardData", request: data);
                ParseContactlessIccCardData((ContactlessIccCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.ContactlessIcc;
            }
            else if (data.CardData is ContactlessMagneticStripeCardData)
            {
                Log.Debug("Card data is ContactlessMagneticStripeCardData", request: data);
                ParseUnencryptedSwipedCardData((SwipedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
            }
            else if (data.CardData is SwipedCardData)
            {
                Log.Debug("Card data is SwipedCardData", request: data);
                ParseUnencryptedSwipedCardData((SwipedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.Swiped;
            }
            else if (data.CardData is KeyedCardData)
            {
                Log.Debug("Card data is KeyedCardData", request: data);
                ParseKeyedCardData((KeyedCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.Keyed;
            }
            else if (data.CardData is ContactIccCardData)
            {
                Log.Debug("Card data is ContactIccCardData", request: data);
                ParseIccCardData((ContactIccCardData)data.CardData, data);
                data.EntryMode = TransactionDataEntryModeDto.ContactIcc;
            }
        }

        /// <summary>
        /// The method used to determine if there is a card present for ICC as well as update the bin flags and payment type
        /// based off of the card type and bin entry for an ICC sale
        /// useful in unit testing
        /// </summary>
        /// <param name="data"></param>
        /// <param name="binEntry"></param>
        /// <returns>True if the card data is present for an ICC card</returns>
        internal bool SetBinInfoForIccEntry(IProcessCardDataDto data, BinEntry binEntry)
        {
            // Matches are made by prefix against the selected application identifier (AID), using
            // StartsWith on each list entry.
            var debitAids = new[] { "A0000000043060" };
            var ebtAids = new[] { "A0000000044542" };

            // Anything that is not contact ICC returns false, so ExecuteAsync goes on to try the
            // contactless path.
            var contactIccData = data.CardData as ContactIccCardData;
            if (contactIccData == null)
            {
                return false;
            }

            Log.Info("Contact Aid Selected: " + contactIccData.ApplicationIdentifier);

            /* total process from start to finish to determine bin flags */
            data.Networks = binEntry != null ? binEntry.Networks : new HashSet<string> {"EMV"};
            // This reads the processor through data.Lane without a null check, so a lane with
            // config must be present on this path. For this processor, an AID on the debit list is
            // classified as credit.
            if (data.Lane.Config.Host.Processor == ProcessorName.Chase &&
                debitAids.Any(contactIccData.ApplicationIdentifier.StartsWith))
            {
                data.BinFlags = BinFlag.CreditCard;
                Log.Debug(string.Format(
                    "Aid:  {0}, Canadian Interac Debit Card:  false, PaymentType:  {1}",
                    contactIccData.ApplicationIdentifier, 
                    data.BinFlags), request: data);
            }
            else if (ebtAids.Any(contactIccData.ApplicationIdentifier.StartsWith))
            {
                data.BinFlags = BinFlag.Ebt;
                Log.Debug(string.Format(
                    "Aid:  {0}, EBT Card:  true, PaymentType:  {1}",
                    contactIccData.ApplicationIdentifier,
                    data.BinFlags), request: data);
            }
            else if (EmvUtility.IsCadDebitAid(contactIccData.ApplicationIdentifier))
            {
                data.BinFlags = BinFlag.DebitCard;
                Log.Debug(string.Format(
                    "Aid:  {0}, Canadian Debit Card:  true, PaymentType:  {1}",
                    contactIccData.ApplicationIdentifier,
                    data.BinFlags), request: data);
            }
            else
            {
                // When no AID rule matched, the card is debit only if the card itself reports
                // debit and debit is permitted. Debit is permitted by IsDebitAllowed or by Debit
                // appearing among the allowed payment types. For example, isCardDebit true,
                // IsDebitAllowed false and allowed types {Credit, Debit} gives DebitCard.
                var isCardDebit = EmvUtility.IsIccCardDebit(contactIccData);
                data.BinFlags = (isCardDebit && (data.IsDebitAllowed || IsAllowedPaymentTypeDebit(data.AllowedPaymentTypes)))
                    ? BinFlag.DebitCard
                    : BinFlag.CreditCard;

                Log.Debug(string.Format("IsDebitAllowed:  {0}, isIccCardDebit:  {1}, PaymentType:  {2}", data.IsDebitAllowed, isCardDebit, data.BinFlags), request: data);
            }

            // Applies only when the lane's transaction config turns off Amex debit. An Amex debit
            // card whose AID starts with the listed prefix is rejected, and any other Amex debit
            // card is downgraded to credit.
            if (data.Lane != null &&
                data.Lane.Config != null &&
                data.Lane.Config.Transaction != null &&
                !data.Lane.Config.Transaction.IsAmexDebitAllowed) // this will affect only amex debit as true means debit is supported
            {
                if (data.BinFlags == BinFlag.DebitCard && data.CardData.CardLogo == "Amex" && contactIccData.ApplicationIdentifier.StartsWith("A00000002504"))
                {
                    // The pin-pad reset is started but not awaited before the exception is thrown.
                    data.Lane.PinPad.ResetAsync();
                    throw new TransactionFlowException(LogMessages.UnrecognizedCard, TransactionFlowStatus.InvalidStateError);
                }
                else if (data.BinFlags == BinFlag.DebitCard && data.CardData.CardLogo == "Amex")
                {
                    data.BinFlags = BinFlag.CreditCard;
                }
            }

            // Maps the single chosen flag to a payment type: CreditCard gives Credit, Ebt gives
            // Ebt, and every other value gives Debit.
            data.PaymentType = data.BinFlags == BinFlag.CreditCard ? PaymentType.Credit : data.BinFlags == BinFlag.Ebt ? PaymentType.Ebt : PaymentType.Debit;
            // If a BIN entry exists, its flags replace the AID-based BinFlags, but PaymentType
            // keeps the value just derived. For example, an AID rule giving DebitCard sets
            // PaymentType Debit, and an entry with Credit|Debit flags then overwrites only
            // BinFlags.
            SetAvailableBinFlagsForChipCard(data, binEntry);

            return true;
        }

        /// <summary>
        /// Mirrors the contact path, with two differences: there is no processor-specific debit AID
        /// rule, and the Canadian debit check runs before the EBT check. It returns false for
        /// non-contactless-ICC data, which leads ExecuteAsync to the generic BIN handling.
        /// </summary>
        internal bool SetBinInfoForIccContactlessEntry(IProcessCardDataDto data, BinEntry binEntry)
        {
            var contactlessIccData = data.CardData as ContactlessIccCardData;
            var ebtAids = new[] { "A0000000044542" };

            if (contactlessIccData == null)
            {
                return false;
            }

            Log.Info("Contactless Aid Selected: " + contactlessIccData.ApplicationIdentifier);

            // Without a BIN entry, networks default to a single "EMV" entry.
            data.Networks = binEntry != null ? binEntry.Networks : new HashSet<string> { "EMV" };
            if (EmvUtility.IsCadDebitAid(contactlessIccData.ApplicationIdentifier))
            {
                data.BinFlags = BinFlag.DebitCard;
                Log.Debug(string.Format("Aid:  {0}, Canadian Debit Card:  true, PaymentType:  {1}", 
                    contactlessIccData.ApplicationIdentifier, 
                    data.BinFlags), request: data);
            }
            else if (ebtAids.Any(contactlessIccData.ApplicationIdentifier.StartsWith))
            {
                data.BinFlags = BinFlag.Ebt;
                Log.Debug(string.Format("Aid:  {0}, EBT Card:  true, PaymentType:  {1}", 
                    contactlessIccData.ApplicationIdentifier,
                    data.BinFlags), request: data);
            }
            else
            {
                var isCardDebit = EmvUtility.IsIccCardDebit(contactlessIccData);
                data.BinFlags = (isCardDebit && (data.IsDebitAllowed || IsAllowedPaymentTypeDebit(data.AllowedPaymentTypes)))
                    ? BinFlag.DebitCard
                    : BinFlag.CreditCard;

                Log.Debug(string.Format("IsDebitAllowed:  {0}, isIccCardDebit:  {1}, PaymentType:  {2}", data.IsDebitAllowed, isCardDebit, data.BinFlags), request: data);
            }

            if (data.Lane != null &&
                data.Lane.Config != null &&
                data.Lane.Config.Transaction != null &&
                !data.Lane.Config.Transaction.IsAmexDebitAllowed) // this will affect only amex debit as true means debit is supported
            {
                if (data.BinFlags == BinFlag.DebitCard && data.CardData.CardLogo == "Amex" && contactlessIccData.ApplicationIdentifier.StartsWith("A00000002504"))
                {
                    data.Lane.PinPad.ResetAsync();
                    throw new TransactionFlowException(LogMessages.UnrecognizedCard, TransactionFlowStatus.InvalidStateError);
                }
                else if (data.BinFlags == BinFlag.DebitCard && data.CardData.CardLogo == "Amex")
                {
                    data.BinFlags = BinFlag.CreditCard;
                }
            }

            data.PaymentType = data.BinFlags == BinFlag.CreditCard ? PaymentType.Credit : data.BinFlags == BinFlag.Ebt ? PaymentType.Ebt : PaymentType.Debit;
            SetAvailableBinFlagsForChipCard(data, binEntry);

            return true;
        }

        /// <summary>
        /// The expiration date is read as YYMM. For example, "2512" gives month "12" and year "25".
        /// The account number stored is the masked one, and no cardholder name is available for
        /// keyed entry.
        /// </summary>
        private void ParseEncryptedKeyedCardData(EncryptedKeyedCardData cardData, IProcessCardDataDto data)
        {
            data.CardHolderName = string.Empty;
            data.AccountNumber = cardData.MaskedAccountNumber;
            data.ExpirationMonth = cardData.ExpirationDate.Substring(2, 2);
            data.ExpirationYear = cardData.ExpirationDate.Substring(0, 2);
            data.CardSecurityCodeData = new SecurityCodeData(cardData.SecurityCodeNotPresentReason, cardData.SecurityCode);
        }

        private void ParseEncryptedSwipedCardData(EncryptedSwipedCardData cardData, IProcessCardDataDto data)
        {
            Log.Debug("Parsing EncryptedSwipedCardData", request: data);

            // Sentinels are stripped only from non-blank tracks. The stripped value is written
            // back onto the card data object, which changes the caller's input.
            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack1))
            {
                cardData.MaskedTrack1 = FinancialTrack1Data.RemoveSentinels(cardData.MaskedTrack1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack2))
            {
                cardData.MaskedTrack2 = FinancialTrack2Data.RemoveSentinels(cardData.MaskedTrack2);
            }

            ParseSwipedCardData(cardData.MaskedTrack1, cardData.MaskedTrack2, data);
        }

        private void ParseKeyedCardData(KeyedCardData cardData, IProcessCardDataDto data)
        {
            Log.Debug("Parsing KeyedCardData", request: data);
            data.CardHolderName = string.Empty;
            data.AccountNumber = cardData.AccountNumber;
            data.ExpirationMonth = cardData.ExpirationDate.Substring(2, 2);
            data.ExpirationYear = cardData.ExpirationDate.Substring(0, 2);
            data.CardSecurityCodeData = new SecurityCodeData(cardData.SecurityCodeNotPresentReason, cardData.SecurityCode);
        }

        /// <summary>
        /// Each track is parsed on its own. A FormatException turns that track's result into null,
        /// while any other exception propagates. The cardholder name comes from track 1 whenever it
        /// parses, even if track 2 supplies the remaining fields.
        /// </summary>
        private void ParseSwipedCardData(string track1, string track2, IProcessCardDataDto data)
        {
            FinancialTrack1Data track1Data;
            try
            {
                track1Data = FinancialTrack1Data.Parse(track1);
                data.CardHolderName = track1Data.Name;
            }
            catch (FormatException)
            {
                track1Data = null;
            }

            FinancialTrack2Data track2Data;
            try
            {
                track2Data = FinancialTrack2Data.Parse(track2);
            }
            catch (FormatException)
            {
                track2Data = null;
            }

            // The card is rejected as unrecognized only when neither track yields an expiration
            // date.
            if (track2Data?.ExpirationDate == null)
            {
                if (track1Data?.ExpirationDate == null)
                {
                    throw new TransactionFlowException(LogMessages.UnrecognizedCard, TransactionFlowStatus.InvalidStateError);
                }
            }

            // Track 2 is preferred whenever it parsed with an expiration date. Otherwise track 1
            // is used, which the check above guarantees has one.
            if (track2Data?.ExpirationDate != null)
            {
                data.AccountNumber = track2Data.AccountNumber;
                // Same YYMM split as keyed entry: the first two characters are the year and the
                // next two are the month.
                data.ExpirationMonth = track2Data.ExpirationDate.Substring(2, 2);
                data.ExpirationYear = track2Data.ExpirationDate.Substring(0, 2);
                data.ServiceCode = track2Data.ServiceCode;
            }
            else
            {
                // This branch is reached only when track 2 failed to parse or has no expiration
                // date. The check above guarantees that track 1 has an expiration date.
                data.AccountNumber = track1Data.AccountNumber;
                data.ExpirationMonth = track1Data.ExpirationDate.Substring(2, 2);
                data.ExpirationYear = track1Data.ExpirationDate.Substring(0, 2);
                data.ServiceCode = track1Data.ServiceCode;
            }
        }

        /// <summary>
        /// The encrypted contact variant is parsed from its masked track-2 equivalent, and the
        /// plain variant from its clear one. A parse failure leaves track2Data null, and the EMV
        /// tags then fill in what they can.
        /// </summary>
        private void ParseIccCardData(ContactIccCardData cardData, IProcessCardDataDto data)
        {
            Log.Debug("Parsing ContactIccCardData", request: data);
            FinancialTrack2Data track2Data;
            try
            {
                var encryptedData = cardData as EncryptedContactIccCardData;
                if (encryptedData == null)
                {
                    track2Data = FinancialTrack2Data.Parse(cardData.Track2Equivalent);
                }
                else
                {
                    track2Data = FinancialTrack2Data.Parse(encryptedData.MaskedTrack2Equivalent);
                }
            }
            catch (FormatException)
            {
                track2Data = null;
            }

            // For the account number, track 2 takes precedence. The PAN tag, rendered as hex, is
            // used only when track 2 gives no account number.
            if ((track2Data != null) && !string.IsNullOrWhiteSpace(track2Data.AccountNumber))
            {
                data.AccountNumber = track2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                data.AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            // Expiry comes only from parsed track 2. Without it, ExpirationMonth and
            // ExpirationYear keep whatever values they already had.
            if (track2Data != null)
            {
                data.ExpirationMonth = track2Data.ExpirationDate.Substring(2, 2);
                data.ExpirationYear = track2Data.ExpirationDate.Substring(0, 2);
            }

            // For the service code the precedence is reversed: the EMV tag wins over track 2.
            if (cardData.Tags.ContainsKey(EmvTag.ServiceCode))
            {
                data.ServiceCode = cardData.Tags[EmvTag.ServiceCode].ToHexString();
            }
            else if ((track2Data != null) && !string.IsNullOrWhiteSpace(track2Data.ServiceCode))
            {
                data.ServiceCode = track2Data.ServiceCode;
            }

            // The standard cardholder-name tag is preferred, and the extended tag is used only
            // when the standard one is absent. If neither tag exists, the name is left unchanged.
            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                data.CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                data.CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }
        }

        /// <summary>
        /// Applies the same precedence rules as ParseIccCardData to contactless chip data, but
        /// writes no log entry of its own.
        /// </summary>
        private void ParseContactlessIccCardData(ContactlessIccCardData cardData, IProcessCardDataDto data)
        {
            FinancialTrack2Data track2Data;
            try
            {
                var encryptedData = cardData as EncryptedContactlessIccCardData;
                if (encryptedData == null)
                {
                    track2Data = FinancialTrack2Data.Parse(cardData.Track2Equivalent);
                }
                else
                {
                    track2Data = FinancialTrack2Data.Parse(encryptedData.MaskedTrack2Equivalent);
                }
            }
            catch (FormatException)
            {
                track2Data = null;
            }

            if ((track2Data != null) && !string.IsNullOrWhiteSpace(track2Data.AccountNumber))
            {
                data.AccountNumber = track2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                data.AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            if (track2Data != null)
            {
                data.ExpirationMonth = track2Data.ExpirationDate.Substring(2, 2);
                data.ExpirationYear = track2Data.ExpirationDate.Substring(0, 2);
            }

            if (cardData.Tags.ContainsKey(EmvTag.ServiceCode))
            {
                data.ServiceCode = cardData.Tags[EmvTag.ServiceCode].ToHexString();
            }
            else if ((track2Data != null) && !string.IsNullOrWhiteSpace(track2Data.ServiceCode))
            {
                data.ServiceCode = track2Data.ServiceCode;
            }

            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                data.CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                data.CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }
        }

        private void ParseUnencryptedSwipedCardData(SwipedCardData cardData, IProcessCardDataDto data)
        {
            Log.Debug("Parsing SwipedCardData", request: data);
            // As with the encrypted variant, sentinel removal writes back to the input card data
            // before both tracks are parsed.
            if (!string.IsNullOrWhiteSpace(cardData.Track1))
            {
                cardData.Track1 = FinancialTrack1Data.RemoveSentinels(cardData.Track1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.Track2))
            {
                cardData.Track2 = FinancialTrack2Data.RemoveSentinels(cardData.Track2);
            }

            ParseSwipedCardData(cardData.Track1, cardData.Track2, data);
        }

        /// <summary>
        /// A null or empty array yields false. Otherwise the result is true only when Debit is
        /// present in the array.
        /// </summary>
        private bool IsAllowedPaymentTypeDebit(PaymentType[] allowedPaymentTypes)
        {
            return !allowedPaymentTypes.IsEmptyOrNull() && allowedPaymentTypes.Contains(PaymentType.Debit);
        }

        /// <summary>
        /// Does nothing without a BIN entry, so the AID-based flags stand. Networks are not touched
        /// here, because the callers have already set them from the same entry.
        /// </summary>
        private void SetAvailableBinFlagsForChipCard(IProcessCardDataDto data, BinEntry binEntry)
        {
            if (binEntry == null)
            {
                return;
            }

            data.HasBinEntry = true;
            data.BinFlags = binEntry.BinFlags;
        }
    }
}
