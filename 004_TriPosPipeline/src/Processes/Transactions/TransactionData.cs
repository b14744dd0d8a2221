using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Processes.Transactions
{
    /// <summary>
    /// This class encapsulates all the information of a standard transaction.
    /// </summary>
    public class TransactionData : CloneShallowBase<TransactionData>, ITransactionData, IRequestId, IEmvTransactionFlowDto, ITransactionFlowDto, IStoreAndForwardDto, IHostDataDto
    {
        /// <summary>
        /// Constructor that sets default values.
        /// </summary>
        /// <param name="binFileName">The name of the binfile.</param>
        /// <param name="requestId">The ID of the request.</param>
        public TransactionData(string binFileName, string requestId)
        {
            RequestId = requestId;
            BinFileName = binFileName;
            Healthcare = new HealthcareDto();
            Action = string.Empty;
            CashbackOptions = new CashbackOptionsDto();
        }

        /// <summary>
        /// Cashback options.
        /// </summary>
        public CashbackOptionsDto CashbackOptions { get; set; }

        /// <summary>
        /// Allow the customer to select if a debit card account should be used.
        /// </summary>
        public bool AllowDebit { get; set; }

        /// <inheritdoc />
        public string Action { get; set; }

        /// <inheritdoc />
        public string AccountNumber { get; set; }

        /// <summary>
        /// Card holder’s address.
        /// </summary>
        public AddressDto Address { get; set; }

        /// <summary>
        /// Is set to true to allow partial approvals.
        /// </summary>
        public bool AllowPartialApprovals { get; set; }

        /// <inheritdoc />
        public ApplicationSection ApplicationSection { get; set; }

        /// <inheritdoc />
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// The binfile.
        /// </summary>
        public string BinFileName { get; set; }

        /// <summary>
        /// Flags that indicate the types of cards that are valid based on the account distributed by the card holde.
        /// </summary>
        public BinLookup.BinFlag BinFlags { get; set; }

        /// <summary>
        /// The first 6 digits of the account number.
        /// </summary>
        public string BinValue { get; set; }

        /// <summary>
        /// Name of the card holder as present on the card.
        /// </summary>
        public string CardHolderName { get; set; }

        /// <summary>
        /// Code indicating whether or not the card holder is present.
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

        /// <summary>
        /// If the card prompts for a PIN, this is the data entered by the card holder.
        /// </summary>
        public PinData CardPinData { get; set; }

        /// <summary>
        /// The security code data of the card.
        /// </summary>
        public SecurityCodeData CardSecurityCodeData { get; set; }

        /// <summary>
        /// Cashback added to the sale.
        /// </summary>
        public decimal CashbackAmount { get; set; }

        /// <summary>
        /// During a credit transaction, checks for duplicate as required by Visa rules.
        /// </summary>
        public bool CheckForDuplicateTransactions { get; set; }

        /// <inheritdoc />
        public string ClerkNumber { get; set; }

        /// <summary>
        /// Used for commercial card transactions.
        /// </summary>
        public string CommercialCardCustomerCode { get; set; }

        /// <inheritdoc />
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        /// <inheritdoc />
        public SubmissionType? SubmissionType { get; set; }

        /// <inheritdoc />
        public string NetworkTransactionID { get; set; }

        /// <summary>
        /// Additional convenience fee added to the sale.
        /// </summary>
        public decimal ConvenienceFeeAmount { get; set; }

        /// <inheritdoc />
        public CredentialsSection Credentials { get; set; }

        /// <summary>
        /// Amount above will prompt for signature and below will not.
        /// </summary>
        public decimal CreditSaleSignatureThresholdAmount { get; set; }

        /// <summary>
        /// Surcharge amount added to a credit sale.
        /// </summary>
        public decimal CreditSurchargeAmount { get; set; }

        /// <summary>
        /// Type of EMV fallback allowed for this transaction.
        /// </summary>
        public EmvFallbackType EmvFallback { get; set; }

        /// <summary>
        /// True indicates that the host is online and transactions will be sent in real time, and false indicates that the host is offline and transactions will be accepted as offline and then sent at a later time.
        /// </summary>
        public bool IsHostOnline { get; set; }
        public bool TransactionStored { get; set; }

        /// <summary>
        /// Object containing properties that lane and device data are submitted with a tokenize or vault transaction in regards to NSR check and SHA256 checks that were performed by the lane.
        /// </summary>
        public PaymentAccountProperties PaymentAccount { get; set; }

        /// <inheritdoc />
        public CardData CardData { get; set; }

        /// <summary>
        /// Gets the custom flow.
        /// </summary>
        public CustomTransactionFlow CustomFlow { get; set; }

        /// <summary>
        /// Entry mode of the transaction (swiped, EMV, or key-entered).
        /// </summary>
        public TransactionDataEntryModeDto EntryMode { get; set; }

        /// <inheritdoc />
        public string ExpirationMonth { get; set; }

        /// <inheritdoc />
        public string ExpirationYear { get; set; }

        /// <inheritdoc />
        public LodgingDto Lodging { get; set; }

        /// <inheritdoc />
        public IAutoRentalDto AutoRental { get; set; }

        /// <summary>
        /// If the bin file indicates that the card is valid as a credit card.
        /// </summary>
        public bool IsCardCreditCapable => BinFlags.HasFlag(BinLookup.BinFlag.CreditCard) || BinFlags.HasFlag(BinLookup.BinFlag.CheckCard);

        /// <summary>
        /// If the bin file indicates that the card is valid as a debit card.
        /// </summary>
        public bool IsCardDebitCapable => BinFlags.HasFlag(BinLookup.BinFlag.DebitCard) || BinFlags.HasFlag(BinLookup.BinFlag.CheckCard);

        /// <summary>
        /// If the bin file indicates that the card is valid as a debit card, but not as a credit or gift card.
        /// </summary>
        public bool IsCardDebitOnly => IsCardDebitCapable && !this.IsCardCreditCapable && !IsCardGiftCapable;

        /// <summary>
        /// The lane processing the transaction.
        /// </summary>
        public ILaneContext Lane { get; set; }

        /// <summary>
        /// If the bin file indicates that the card is valid as a credit card, but not as a debit or gift card.
        /// </summary>
        public bool IsCardCreditOnly => IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable;

        /// <summary>
        /// Card supports FSA/HSA.
        /// </summary>
        public bool IsCardHealthcareCapable => BinFlags.HasFlag(BinLookup.BinFlag.HsaFsaAccount);

        /// <summary>
        /// If the bin file indicates that the card is valid as a gift card.
        /// </summary>
        public bool IsCardGiftCapable => BinFlags.HasFlag(BinLookup.BinFlag.GiftCard);

        /// <summary>
        /// If the bin file does not indicate that the card can be used as a credit or debit card, but does indicate it as a gift card.
        /// </summary>
        public bool IsCardGiftOnly => IsCardGiftCapable && !this.IsCardCreditCapable && !IsCardDebitCapable;

        /// <summary>
        /// If the bin file indicates that the card is valid EBT.
        /// </summary>
        public bool IsCardEbtCapable => BinFlags.HasFlag(BinLookup.BinFlag.Ebt);

        /// <summary>
        /// If the bin file does not indicate that the card is valid as any other card type besides EBT.
        /// </summary>
        public bool IsCardEbtOnly => IsCardEbtCapable && !this.IsCardCreditCapable && !IsCardDebitCapable && !IsCardGiftCapable;

        /// <inheritdoc />
        public bool IsPinPadInteractiveMode { get; set; }

        /// <summary>
        /// Indicates if the transaction should processing as a signature Debit.
        /// </summary>
        public bool IsTransactionDebit => IsCardDebitCapable && PaymentType == PaymentType.Debit;

        /// <summary>
        /// Card supports Fleet.
        /// </summary>
        public bool IsCardFleetCapable => BinFlags.HasFlag(BinLookup.BinFlag.FleetCard);

        /// <summary>
        /// Market code of the transaction.
        /// </summary>
        public MarketCodeDto MarketCode { get; set; }

        /// <summary>
        /// Network types for the given card.
        /// </summary>
        public HashSet<string> Networks { get; set; }

        /// <summary>
        /// The original amount of the sale (meaning before any tip is added).
        /// </summary>
        public decimal OriginalAmount { get; set; }

        /// <summary>
        /// Amount type indication for the transaction.
        /// </summary>
        public string EstimatedAmountIndicator { get; set; }

        /// <inheritdoc />
        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Indicates whether the PIN was verified.
        /// </summary>
        public bool PinVerified { get; set; }

        /// <inheritdoc />
        public string ReferenceNumber { get; set; }

        /// <inheritdoc />
        public string RequestId { get; set; }

        /// <inheritdoc />
        public decimal? SalesTaxAmount { get; set; }

        /// <summary>
        /// Combination of track-2 equivalent data that identifies the account, financial account restrictions, domestic and/or international acceptance restrictions.
        /// </summary>
        public string ServiceCode { get; set; }

        /// <summary>
        /// Signature data.
        /// </summary>
        public SignatureData SignatureData { get; set; }

        /// <inheritdoc />
        public SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }

        /// <summary>
        /// Indicates whether to prompt for signature and the reason for prompting.
        /// </summary>
        public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

        /// <inheritdoc />
        public string ShiftId { get; set; }

        /// <inheritdoc />
        public string TicketNumber { get; set; }
        public bool IsAmountNotRequired => TransactionType == TransactionType.BalanceInquiry || TransactionType == TransactionType.StandAloneBalance;
        public bool IsPinRequired => TransactionType != TransactionType.ManualLater;

        /// <summary>
        /// Tip added to the sale.
        /// </summary>
        public decimal TipAmount { get; set; }

        /// <summary>
        /// The total amount to be processed.
        /// </summary>
        public decimal TotalAmount => OriginalAmount + this.ConvenienceFeeAmount + this.TipAmount + this.CashbackAmount;

        /// <summary>
        /// Custom host context data for offline and failover purpose.
        /// </summary>
        public IHostResponse HostResponse { get; set; }

        /// <summary>
        /// Transaction ID from another Engine transaction.
        /// </summary>
        public string TransactionId { get; set; }

        /// <inheritdoc />
        public TransactionType TransactionType { get; set; }

        /// <summary>
        /// Gets or sets the reversal reason.
        /// </summary>
        /// <value>
        /// The type of the reversal.
        /// </value>
        public ReversalReason ReversalReason { get; set; }

        /// <summary>
        /// Container for any extra data needed from the host after offline processing.
        /// </summary>
        public OfflineProcessingResult PostHostProcessingResult { get; set; }

        /// <summary>
        /// The healthcare data for this transaction.
        /// </summary>
        public HealthcareDto Healthcare { get; set; }

        /// <summary>
        /// Healthcare must be supported on the lane.
        /// </summary>
        public bool IsHealthcareSupported { get; set; }

        /// <summary>
        /// The card was found in the bin file.
        /// </summary>
        public bool HasBinEntry { get; set; }

        /// <summary>
        /// Store card data.
        /// </summary>
        public StoreCardDto StoreCard { get; set; }

        /// <summary>
        /// If the transaction is an EBT, this field indicates what type.
        /// </summary>
        public EbtTypeSelection? EbtType { get; set; }

        /// <summary>
        /// Needed for EBT food stamps if the invoice number could not also be assigned as the voucher number.
        /// </summary>
        public string EbtVoucherNumber { get; set; }

        /// <summary>
        /// Pinless POS conversion indicator.
        /// </summary>
        public string PinlessPosConversionIndicator { get; set; }

        /// <summary>
        /// One-time-use account number provided by the token server.
        /// </summary>
        public Token Token { get; set; }

        /// <summary>
        /// Gift Card.
        /// </summary>
        public GiftCardDto GiftCard { get; set; }

        /// <summary>
        /// The gift program type.
        /// </summary>
        public GiftProgramTypes GiftProgramType { get; }

        /// <summary>
        /// The gift card program.
        /// </summary>
        public string GiftCardProgram { get; }

        /// <summary>
        /// Account type (savings, checkings, or unspecified).
        /// </summary>
        public DebitAccountType DebitAccountType { get; set; }

        /// <summary>
        /// Current testing environment for the test deck.
        /// </summary>
        public TestModeDto CurrentEnvironment { get; set; }

        /// <summary>
        /// Indicates whether the SwipePad should not read from a card, and instead force a manual keyed entry.
        /// </summary>
        public bool InvokeManualEntry { get; set; }

        /// <summary>
        /// Fleet.
        /// </summary>
        public FleetDto Fleet { get; set; }

        [System.Obsolete]
        public bool IsFleetSupported { get; set; }

        public bool IsQuickChip { get; set; }

        /// <inheritdoc />
        public string ForeignTransactionAmount { get; set; }

        /// <inheritdoc />
        public string ForeignCurrencyCode { get; set; }

        /// <inheritdoc />
        public string ConversionRate { get; set; }

        /// <inheritdoc />
        public string DCCRequested { get; set; }

        /// <inheritdoc />
        public bool PinBypassed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether reject from offline HostResponse transaction is required one more time.
        /// </summary>
        public bool RejectOfflineApproval { get; set; }

        /// <summary>
        /// Processes card data retrieved from a pinpad.
        /// This populates instance variables that are interpreted elsewhere.
        /// </summary>
        /// <param name="cardData">Card data of the card read.</param>
        public void ProcessCardData(CardData cardData)
        {
            // With no card data and a transaction ID already set, parsing and the table lookup are
            // skipped completely, so AccountNumber and BinValue stay as they were.
            if (this.CheckForTransactionIdBasedTransaction(cardData))
            {
                return;
            }

            this.ParseCardData(cardData);
            Log.Trace("Looking up account in standard BIN table.", this);
            // Only the masked account number from the card data is available here, and the lookup
            // runs before BinValue is set; a null result means the range is not in the table and
            // is handled below.
            var binEntry = BinTable.Instance(BinFileName, false, RequestId).LookupEncryptedAccountNumber(AccountNumber);

            // Takes the first six characters of the account number, so for "4111110000001111"
            // BinValue is "411111". An account number shorter than six characters or a null one
            // throws here, after parsing has already filled the other fields.
            BinValue = AccountNumber.Substring(0, 6);

            // Chip cards take their bin information from the card itself
            if (SetBinInfoForIccEntry(cardData, binEntry))
            {
                return;
            }

            // A card whose range is missing from the table is not rejected. It is treated as both
            // credit and debit capable, and HasBinEntry stays false so later steps can tell the
            // flags are only a guess.
            if (binEntry == null)
            {
                // Set default values
                Networks = new HashSet<string>() { "UNKNOWN" };
                BinFlags = BinLookup.BinFlag.DebitCard | BinLookup.BinFlag.CreditCard;

                // Contactless chip reads that miss the table never get the gift or EBT flags.
                // Swiped and keyed reads that miss the table also allow gift and EBT, which gives
                // a swiped unknown card all four flags.
                if (EntryMode != TransactionDataEntryModeDto.ContactIcc &&
                    EntryMode != TransactionDataEntryModeDto.ContactlessIcc)
                {
                    BinFlags |= BinFlag.GiftCard | BinFlag.Ebt;
                }
            }
            else
            {
                // The table entry's flags replace any flags set earlier, and the network set is
                // shared with the entry rather than copied, so changing Networks also changes what
                // the entry holds.
                Networks = binEntry.Networks;
                BinFlags = binEntry.BinFlags;
                HasBinEntry = true;
            }
        }

        /// <inheritdoc/>
        public bool IsCashbackAllowed
        {
            get
            {
                if (CashbackOptions == null)
                {
                    return false;
                }

                // Cashback is offered only when there is a list of preset amounts or a
                // manual-entry setting; an empty or whitespace list together with a null manual
                // entry means cashback is not allowed.
                if (string.IsNullOrWhiteSpace(CashbackOptions.SelectionAmounts) && CashbackOptions.ManualEntry == null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// If no card data is present, check and see if this transaction should be attempted as a transaction ID based transaction.
        /// </summary>
        /// <param name="cardData">Card data present in the current request, if any.</param>
        /// <returns>True if the logic was handled because the card data is null.</returns>
        internal bool CheckForTransactionIdBasedTransaction(CardData cardData)
        {
            if (cardData != null)
            {
                return false;
            }

            // Card data may be null only when a transaction ID from an earlier request is present;
            // without one, the call fails here instead of going on to a null account number.
            if (string.IsNullOrWhiteSpace(TransactionId))
            {
                Log.Debug("No card data was present when trying to process card data and there is no existing track data or transaction ID for the current TransactionData", this);
                throw new ArgumentNullException(nameof(cardData), "Expected CardData to be present when calling ProcessCardData because no track data or transaction ID is present which would have been populated by the initial request.");
            }

            Log.Debug("No card data is present because most likely a card swipe did not occur. Transaction ID is present in the current transaction data and will be passed onto the host.");

            // Tran ID exists so we are in the flow of an offline force and hence no card data is passed in. However, we have the Tran ID for the Capture.
            EntryMode = TransactionDataEntryModeDto.Swiped;

            // An unspecified payment type falls back to credit, so the flag mapping below always
            // sets flags in that case.
            if (PaymentType == PaymentType.Unspecified)
            {
                PaymentType = PaymentType.Credit;
            }

            // The flags are made to match the payment type so the capability properties agree with
            // it. Any other payment type, such as EBT, keeps whatever flags were there before.
            if (PaymentType == PaymentType.Credit)
            {
                BinFlags = BinFlag.CreditCard;
            }
            else if (PaymentType == PaymentType.Gift)
            {
                BinFlags = BinFlag.GiftCard;
            }
            else if (PaymentType == PaymentType.Debit)
            {
                BinFlags = BinFlag.DebitCard;
            }

            return true;
        }

        internal void ParseCardData(CardData cardData)
        {
            // The subclass checks must come before their base-type checks. The encrypted
            // contactless type is tested before the encrypted swipe, and the contactless magstripe
            // type before the plain swipe. Moving a base type up would record the wrong entry
            // mode.
            if(cardData is EncryptedContactlessMagneticStripeCardData encryptedContactlessMagneticStripe)
            {
                Log.Debug("Card data is EncryptedContactlessMagneticStripeCardData", this);
                this.ParseEncryptedSwipedCardData(encryptedContactlessMagneticStripe);
                EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
                return;
            }

            if (cardData is EncryptedSwipedCardData encryptedSwipedCardData)
            {
                Log.Debug("Card data is EncryptedSwipedCardData", this);
                this.ParseEncryptedSwipedCardData(encryptedSwipedCardData);
                // A swipe made after a technical chip failure is recorded as magstripe fallback
                // and not as a plain swipe; the same rule applies to unencrypted swipes below.
                EntryMode = EmvFallback == EmvFallbackType.TechnicalFallback ? TransactionDataEntryModeDto.MagStripeFallback : TransactionDataEntryModeDto.Swiped;
                return;
            }

            if (cardData is EncryptedKeyedCardData encryptedKeyedCardData)
            {
                Log.Debug("Card data is EncryptedKeyedCardData", this);
                this.ParseEncryptedKeyedCardData(encryptedKeyedCardData);
                EntryMode = TransactionDataEntryModeDto.Keyed;
                return;
            }

            if (cardData is ContactlessMagneticStripeCardData unencryptedContactlessMagStripeCardData)
            {
                Log.Debug("Card data is ContactlessMagneticStripeCardData", this);
                this.ParseUnencryptedSwipedCardData(unencryptedContactlessMagStripeCardData);
                EntryMode = TransactionDataEntryModeDto.ContactlessMsd;
                return;
            }

            if (cardData is SwipedCardData unencryptedSwipedCardData)
            {
                Log.Debug("Card data is SwipedCardData", this);
                this.ParseUnencryptedSwipedCardData(unencryptedSwipedCardData);
                EntryMode = EmvFallback == EmvFallbackType.TechnicalFallback ? TransactionDataEntryModeDto.MagStripeFallback : TransactionDataEntryModeDto.Swiped;
                return;
            }

            if (cardData is KeyedCardData keyedCardData)
            {
                Log.Debug("Card data is KeyedCardData", this);
                this.ParseKeyedCardData(keyedCardData);
                EntryMode = TransactionDataEntryModeDto.Keyed;
                return;
            }

            // The two chip branches have no early return. Card data matching neither type falls
            // through without setting anything, so AccountNumber keeps its earlier value.
            if (cardData is ContactIccCardData contactIccCardData)
            {
                Log.Debug("Card data is ContactIccCardData", this);
                this.ParseIccCardData(contactIccCardData);
                EntryMode = TransactionDataEntryModeDto.ContactIcc;
            }

            if (cardData is ContactlessIccCardData contactlessIccCardData)
            {
                Log.Debug("Card data is ContactlessIccCardData", this);
                this.ParseContactlessIccCardData(contactlessIccCardData);
                EntryMode = TransactionDataEntryModeDto.ContactlessIcc;
            }
        }

        /// <summary>
        /// Sets the bin information for ICC chip card.
        /// </summary>
        /// <param name="cardData">The mask card data.</param>
        /// <param name="binEntry">The bin entry.</param>
        /// <returns>
        /// True if the card data is from a contact chip card.
        /// </returns>
        internal bool SetBinInfoForIccEntry(CardData cardData, BinEntry binEntry)
        {
            var iccData = cardData as ContactIccCardData;

            // Only contact chip card data is handled here
            if (iccData != null)
            {
                // A contact chip card that is not in the table is given the single network "EMV".
                // The debit-or-credit choice made next is kept only when there is no table entry,
                // because SetAvailableBinFlagsForChipCard overwrites it.
                Networks = binEntry?.Networks ?? new HashSet<string>
                {
                    "EMV",
                };
                var isDebitOnly = EmvUtility.IsIccCardDebit(iccData);

                // Re-mapping for EMV debit cards, without this the transaction would
                // always go through the normal flow and would result in a bad request being sent to host.
                BinFlags = isDebitOnly
                    ? BinFlag.DebitCard
                    : BinFlag.CreditCard;

                SetAvailableBinFlagsForChipCard(binEntry);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the bin flags from the <see cref="BinEntry"/>.
        /// </summary>
        /// <param name="binEntry">The bin entry.</param>
        private void SetAvailableBinFlagsForChipCard(BinEntry binEntry)
        {
            // With no table entry, the chip-derived debit or credit flag stays in place and
            // HasBinEntry is left unchanged.
            if (binEntry == null)
            {
                return;
            }

            HasBinEntry = true;

            // Use the flags of the bin entry
            BinFlags = binEntry.BinFlags;
        }

        private void ParseEncryptedKeyedCardData(EncryptedKeyedCardData cardData)
        {
            CardHolderName = string.Empty;

            AccountNumber = cardData.MaskedAccountNumber;
            // The expiry is read as YYMM, so "2512" gives month "12" and year "25". A date shorter
            // than four characters throws; the same split is used for keyed, swiped and chip data.
            ExpirationMonth = cardData.ExpirationDate.Substring(2, 2);
            ExpirationYear = cardData.ExpirationDate.Substring(0, 2);

            CardSecurityCodeData = new SecurityCodeData(cardData.SecurityCodeNotPresentReason, cardData.SecurityCode);
        }

        private void ParseEncryptedSwipedCardData(EncryptedSwipedCardData cardData)
        {
            Log.Debug("Parsing EncryptedSwipedCardData", this);

            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack1))
            {
                // The sentinels are stripped in place on the caller's card data object, so the
                // caller sees the changed track strings after this call.
                cardData.MaskedTrack1 = FinancialTrack1Data.RemoveSentinels(cardData.MaskedTrack1); 
            }

            if (!string.IsNullOrWhiteSpace(cardData.MaskedTrack2))
            {
                cardData.MaskedTrack2 = FinancialTrack2Data.RemoveSentinels(cardData.MaskedTrack2);
            }
            
            this.ParseSwipedCardData(cardData.MaskedTrack1, cardData.MaskedTrack2);
        }

        private void ParseKeyedCardData(KeyedCardData cardData)
        {
            Log.Debug("Parsing KeyedCardData", this);

            CardHolderName = string.Empty;

            AccountNumber = cardData.AccountNumber;
            ExpirationMonth = cardData.ExpirationDate.Substring(2, 2);
            ExpirationYear = cardData.ExpirationDate.Substring(0, 2);

            CardSecurityCodeData = new SecurityCodeData(cardData.SecurityCodeNotPresentReason, cardData.SecurityCode);
        }

        private void ParseSwipedCardData(string track1, string track2)
        {
            FinancialTrack1Data track1Data;
            // A track that cannot be parsed is treated as absent and does not fail the read. The
            // read fails only when neither track gives an expiration date.
            try
            {
                track1Data = FinancialTrack1Data.Parse(track1);
                CardHolderName = track1Data.Name;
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

            if (track2Data?.ExpirationDate == null && track1Data?.ExpirationDate == null)
            {
                throw new TransactionFlowException(LogMessages.UnrecognizedCard, TransactionFlowStatus.InvalidInput);
            }

            // Track 2 is preferred over track 1 for the account, expiry and service code. Track 1
            // is used only for the cardholder name, or as a fallback when track 2 failed to parse.
            // A track 2 that parses with no expiration date still wins and then throws on
            // Substring.
            if (track2Data != null)
            {
                AccountNumber = track2Data.AccountNumber;
                ExpirationMonth = track2Data.ExpirationDate.Substring(2, 2);
                ExpirationYear = track2Data.ExpirationDate.Substring(0, 2);
                ServiceCode = track2Data.ServiceCode;
            }
            else
            {
                AccountNumber = track1Data.AccountNumber;
                ExpirationMonth = track1Data.ExpirationDate.Substring(2, 2);
                ExpirationYear = track1Data.ExpirationDate.Substring(0, 2);
                ServiceCode = track1Data.ServiceCode;
            }
        }

        private void ParseIccCardData(ContactIccCardData cardData)
        {
            Log.Debug("Parsing ContactIccCardData", this);

            FinancialTrack2Data track2Data;
            try
            {
                if (cardData is EncryptedContactIccCardData encryptedIccCardData)
                {
                    track2Data = FinancialTrack2Data.Parse(encryptedIccCardData.MaskedTrack2Equivalent);
                }
                else
                {
                    track2Data = FinancialTrack2Data.Parse(cardData.Track2Equivalent);
                }

            }
            catch (FormatException)
            {
                track2Data = null;
            }

            // The account number comes from the track-2 equivalent data first, and from the PAN
            // tag only when that data is missing or its account is blank. If both are missing,
            // AccountNumber keeps its earlier value.
            if (track2Data != null && !string.IsNullOrWhiteSpace(track2Data.AccountNumber))
            {
                AccountNumber = track2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            if (track2Data != null)
            {
                ExpirationMonth = track2Data.ExpirationDate.Substring(2, 2);
                ExpirationYear = track2Data.ExpirationDate.Substring(0, 2);
            }

            // The chip's service code tag is preferred over the service code in the track-2
            // equivalent data. The contactless parser below sets no service code and no expiry at
            // all.
            if (cardData.Tags.ContainsKey(EmvTag.ServiceCode))
            {
                ServiceCode = cardData.Tags[EmvTag.ServiceCode].ToHexString();
            }
            else if (track2Data != null && !string.IsNullOrWhiteSpace(track2Data.ServiceCode))
            {
                ServiceCode = track2Data.ServiceCode;
            }

            // The standard cardholder name tag is preferred, and the extended name tag is used
            // only when it is missing. When both are missing, CardHolderName is left unchanged.
            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }
        }

        private void ParseUnencryptedSwipedCardData(SwipedCardData cardData)
        {
            Log.Debug("Parsing SwipedCardData", this);

            if (!string.IsNullOrWhiteSpace(cardData.Track1))
            {
                cardData.Track1 = FinancialTrack1Data.RemoveSentinels(cardData.Track1);
            }

            if (!string.IsNullOrWhiteSpace(cardData.Track2))
            {
                cardData.Track2 = FinancialTrack2Data.RemoveSentinels(cardData.Track2);
            }
                
            this.ParseSwipedCardData(cardData.Track1, cardData.Track2);
        }
        private void ParseContactlessIccCardData(ContactlessIccCardData cardData)
        {
            Log.Debug("Parsing ContactlessIccCardData", this);

            FinancialTrack2Data track2Data;
            try
            {
                if (cardData is EncryptedContactlessIccCardData encryptedIccCardData)
                {
                    track2Data = FinancialTrack2Data.Parse(encryptedIccCardData.MaskedTrack2Equivalent);
                }
                else
                {
                    track2Data = FinancialTrack2Data.Parse(cardData.Track2Equivalent);
                }
                
            }
            catch (FormatException)
            {
                track2Data = null;
            }

            if (track2Data != null && !string.IsNullOrWhiteSpace(track2Data.AccountNumber))
            {
                AccountNumber = track2Data.AccountNumber;
            }
            else if (cardData.Tags.ContainsKey(EmvTag.ApplicationPrimaryAccountNumber))
            {
                AccountNumber = cardData.Tags[EmvTag.ApplicationPrimaryAccountNumber].ToHexString();
            }

            if (cardData.Tags.ContainsKey(EmvTag.CardholderName))
            {
                CardHolderName = cardData.Tags[EmvTag.CardholderName].ToAsciiString();
            }
            else if (cardData.Tags.ContainsKey(EmvTag.CardholderNameExtended))
            {
                CardHolderName = cardData.Tags[EmvTag.CardholderNameExtended].ToAsciiString();
            }
        }
    }
}
