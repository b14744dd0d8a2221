/*
 * Answers each PinPad operation at once, with no device, from public fields that subclasses and
 * tests preset. Most request methods first look for the request's NullPinPad event-args member and
 * fall back to the matching field when it is absent. Card entry picks a card data type from the
 * chosen NullPinPadCardInputType and fills it from the track, keyed and encryption fields.
 * Display, reset, reboot, file and EMV-continuation calls return completed tasks with empty or
 * fixed results. The constructor sets the listed CanDo flags and reports the pad's identity when
 * the transport signals a connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Models;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Base of the program's own test pads. No device is behind it: card entry, PIN, signature,
    /// prompts, input, selection, barcode and EMV steps are answered from the values below, which
    /// the subclasses preset.
    /// The card values are public fields because ConfigurableNullPinPad copies request data onto
    /// them by field name.
    /// </summary>
    public abstract class BaseNullPinPad : PinPad
    {
        /// <summary>
        /// Ten single-byte coordinates. GetSignatureEntryAsync widens each one to two bytes, so the
        /// signature it returns is 20 bytes long.
        /// </summary>
        private static readonly byte[] NullSignaturePoints = { 10, 10, 20, 30, 30, 10, 40, 30, 50, 10 };

        /// <summary>
        /// These are the fallback answers for the request methods below. They are read at call
        /// time, so changing a field changes the next answer.
        /// </summary>
        public PaymentType PaymentType;
        public NullPinPadCardInputType PinPadCardInputType;
        public string Track1;
        public string Track2;
        public string Track3;
        public string Track1Encrypted;
        public string Track1Ksn;
        public string Track1Masked;
        public string Track2Encrypted;
        public string Track2Ksn;
        public string Track2Masked;
        public string KeyedPan;
        public string KeyedPanMasked;
        public string KeyedExpirationDate;
        public string KeyedSecurityCode;
        public string KeyedEncrypted;
        public string KeyedKsn;
        /// <summary>
        /// GetPinEntryAsync returns this as it is, whatever the request holds.
        /// </summary>
        public string PinBlock;
        public string PinKsn;
        public string PostalCode;
        public string SecurityCode;
        public SecurityCodeNotPresentReason NotPresentReason;
        public bool WantCashback;
        public decimal CashbackAmount;
        public decimal TipAmount;
        /// <summary>
        /// When this is null, CreateIccTags builds the Track 2 equivalent from Track2.
        /// </summary>
        public byte[] Track2EquivalentData;
        public string EncryptedData;
        public string EncryptedDataKsn;
        public EmvDataEncryption Encryption;
        /// <summary>
        /// GetInputAsync gives this text as the answer to any input prompt.
        /// </summary>
        public string InputText;
        /// <summary>
        /// Both selection methods return this index, however many items are offered.
        /// </summary>
        public int SelectionIndex;
        public string Barcode;

        /// <summary>
        /// Wires the transport's connected event before the subclass constructor body runs. The
        /// handler reads Model and SerialNumber only when the event fires, so a serial number that
        /// a subclass sets afterwards is still the one reported.
        /// </summary>
        protected BaseNullPinPad(IPinPadTransport transport)
            : base(transport)
        {
            // These defaults hold until a subclass or test overwrites them. Fields not set here
            // start at their type defaults (null, zero or false).
            Model = "NULL";
            PaymentType = PaymentType.Credit;
            PinPadCardInputType = NullPinPadCardInputType.Swiped;
            InputText = "1234";
            Barcode = "012345678905";

            // These flags tell callers which steps the pad accepts. Each listed step is answered
            // by a method below.
            CanDoCashbackEntry = true;
            CanDoCashbackSelection = true;
            CanDoContactlessMsdCardEntry = true;
            CanDoKeyedCardEntry = true;
            CanDoPaymentTypeSelection = true;
            CanDoPinEntry = true;
            CanDoPostalCodeEntry = true;
            CanDoSecurityCodeEntry = true;
            CanDoSignatureEntry = true;
            CanDoSwipedCardEntry = true;
            CanDoTipEntry = true;
            CanDoTipSelection = true;
            CanDoTotalConfirmation = true;
            CanDoWantCashback = true;
            CanDoYesNo = true;
            CanDoDisplayText = true;
            CanDoPrint = true;

            // The transport tells the pad it is connected; the identity it reports is the pad's own.
            transport.PinPadConnected += (sender, args) => OnPinPadConnected(
                new PinPadConnectedEventArgs(Model ?? "NULL", SerialNumber, "1.0", "1.0", "1.0", "1.0", "1.0"));
        }

        /// <summary>
        /// Only stored; nothing in this class draws it.
        /// </summary>
        public override PinPadIdleScreenConfig IdleScreen { get; set; }

        public override PrintFormat PrintFormat => PrintFormat.Text;

        /// <summary>
        /// There is no device session to open, so this method and the others returning
        /// Task.FromResult(0) finish at once with no effect.
        /// </summary>
        public override void BeginTransaction()
        {
        }

        public override Task CancelTransactionAsync()
        {
            return Task.FromResult(0);
        }

        public override Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // Marks the pad as configured without reading the configuration event.
            IsConfigured = true;
            return Task.FromResult(0);
        }

        public override Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // The request's own input type wins. With no NullPinPad args, or no request at all,
            // the preset PinPadCardInputType decides.
            var inputType = getCardEntryBeginningEventArgs?.NullPinPadGetCardEntryBeginningEventArgs != null
                ? getCardEntryBeginningEventArgs.NullPinPadGetCardEntryBeginningEventArgs.NullPinPadCardInputType
                : PinPadCardInputType;

            CardData cardData;
            switch (inputType)
            {
                // Clear keyed entry. Account number and expiry come from the keyed fields, but the
                // security code and its not-present reason come from SecurityCode and
                // NotPresentReason, the same values GetSecurityCodeEntryAsync falls back to.
                case NullPinPadCardInputType.Keyed:
                    cardData = new KeyedCardData
                    {
                        AccountNumber = KeyedPan,
                        ExpirationDate = KeyedExpirationDate,
                        SecurityCode = SecurityCode,
                        SecurityCodeNotPresentReason = NotPresentReason
                    };
                    break;
                case NullPinPadCardInputType.KeyedEncrypted:
                    cardData = new EncryptedKeyedCardData
                    {
                        EncryptedData = KeyedEncrypted,
                        EncryptedDataKsn = KeyedKsn,
                        Encryption = CardDataEncryption.DataVariantEpsFormat,
                        MaskedAccountNumber = KeyedPanMasked,
                        ExpirationDate = KeyedExpirationDate,
                        SecurityCode = SecurityCode,
                        SecurityCodeNotPresentReason = NotPresentReason
                    };
                    break;
                // Read is answered the same way as an encrypted swipe.
                case NullPinPadCardInputType.Read:
                case NullPinPadCardInputType.SwipedEncrypted:
                    cardData = FillEncryptedTracks(new EncryptedSwipedCardData());
                    break;
                case NullPinPadCardInputType.ContactlessMagneticStripeCardData:
                    cardData = new ContactlessMagneticStripeCardData
                    {
                        Track1 = Track1,
                        Track2 = Track2,
                        Track3 = Track3,
                        Tags = new TlvCollection()
                    };
                    break;
                case NullPinPadCardInputType.EncryptedContactlessMagneticStripeCardData:
                    // FillEncryptedTracks returns the object typed as the contactless subclass, so
                    // Tags can be set on it afterwards.
                    var encryptedContactless = FillEncryptedTracks(new EncryptedContactlessMagneticStripeCardData());
                    encryptedContactless.Tags = new TlvCollection();
                    cardData = encryptedContactless;
                    break;
                // Both contact chip input types give the same plain chip data, with only the tags
                // filled.
                case NullPinPadCardInputType.ContactIccCardData:
                case NullPinPadCardInputType.ContactIccCardEntry:
                    cardData = new ContactIccCardData { Tags = CreateIccTags() };
                    break;
                case NullPinPadCardInputType.EncryptedContactIccCardData:
                case NullPinPadCardInputType.EncryptedContactIccCardEntry:
                    // Here the encryption type comes from the Encryption field. The encrypted
                    // swiped and keyed cases use a fixed format instead.
                    cardData = new EncryptedContactIccCardData
                    {
                        Tags = CreateIccTags(),
                        EncryptedData = EncryptedData,
                        EncryptedDataKsn = EncryptedDataKsn,
                        Encryption = Encryption
                    };
                    break;
                case NullPinPadCardInputType.ContactlessIccCardEntry:
                    cardData = new ContactlessIccCardData { Tags = CreateIccTags() };
                    break;
                // Swiped, and any input type not listed above, give clear track data.
                default:
                    cardData = new SwipedCardData { Track1 = Track1, Track2 = Track2, Track3 = Track3 };
                    break;
            }

            return Task.FromResult(cardData);
        }

        /// <summary>
        /// The encrypted swipe variants share these track, KSN and mask fields, and the encryption
        /// format is fixed to DataVariantEpsFormat.
        /// </summary>
        private T FillEncryptedTracks<T>(T cardData) where T : EncryptedSwipedCardData
        {
            cardData.EncryptedTrack1 = Track1Encrypted;
            cardData.EncryptedTrack1Ksn = Track1Ksn;
            cardData.EncryptedTrack2 = Track2Encrypted;
            cardData.EncryptedTrack2Ksn = Track2Ksn;
            cardData.MaskedTrack1 = Track1Masked;
            cardData.MaskedTrack2 = Track2Masked;
            cardData.Encryption = CardDataEncryption.DataVariantEpsFormat;
            return cardData;
        }

        /// <summary>
        /// The chip data carries the configured Track 2 equivalent, or the Track 2 value written as
        /// Track 2 equivalent data (the separator '=' becomes 'D', padded with 'F' to whole bytes).
        /// </summary>
        private TlvCollection CreateIccTags()
        {
            var track2Equivalent = Track2EquivalentData;
            // An explicit Track2EquivalentData wins. A null or empty Track2 with no explicit value
            // leaves the collection without a Track 2 equivalent tag.
            if (track2Equivalent == null && !string.IsNullOrEmpty(Track2))
            {
                var hex = Track2.Replace('=', 'D');
                // Odd lengths are padded so that the digits pair up into bytes: "1=2" becomes
                // "1D2", then "1D2F", giving 0x1D 0x2F.
                if (hex.Length % 2 != 0)
                {
                    hex += "F";
                }
                // Each pair of characters is read as hex: "12D345" gives 0x12 0xD3 0x45. Any
                // character that is not a hex digit makes Convert.ToByte throw a FormatException.
                track2Equivalent = Enumerable.Range(0, hex.Length / 2)
                    .Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            }

            var tags = new TlvCollection();
            if (track2Equivalent != null)
            {
                tags.Add(EmvTag.Track2EquivalentData, track2Equivalent);
            }
            return tags;
        }

        public override Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(
            ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // Returns an empty tag collection, so callers that read tags from the result find none
            // instead of null.
            return Task.FromResult(new ContinueEmvTransactionData { Tags = new TlvCollection() });
        }

        public override Task<FinalizedTransactionData> FinalizeTransactionAsync(
            FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            return Task.FromResult(new FinalizedTransactionData { Tags = new TlvCollection() });
        }

        public override Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            return Task.FromResult(new TlvCollection());
        }

        /// <summary>
        /// There is nothing to restore, so the approval, transaction type and entry mode are
        /// ignored.
        /// </summary>
        public override Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType,
            TransactionDataEntryModeDto transactionDataEntryMode = default(TransactionDataEntryModeDto))
        {
            return Task.FromResult(0);
        }

        public override Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs)
        {
            return Task.FromResult(0);
        }

        public override Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs)
        {
            // An entered amount in the request wins, even when it is zero; without one,
            // CashbackAmount is returned.
            var nullArgs = getCashbackEntryBeginningEventArgs?.NullPinPadGetCashbackEntryBeginningEventArgs;
            return Task.FromResult(nullArgs != null ? nullArgs.EnteredAmount : CashbackAmount);
        }

        public override Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs)
        {
            var amounts = getCashbackSelectionBeginningEventArgs?.Amounts;
            var nullArgs = getCashbackSelectionBeginningEventArgs?.NullPinPadGetCashbackSelectionBeginningEventArgs;
            // Picks the offered amount at the requested index. A missing list, missing NullPinPad
            // args, or an index outside 0..Length-1 falls back to CashbackAmount. For example,
            // with amounts {5, 10, 20} and index 1 the answer is 10, cast to decimal.
            if (nullArgs != null && amounts != null && nullArgs.SelectedAmountIndex >= 0 && nullArgs.SelectedAmountIndex < amounts.Length)
            {
                return Task.FromResult((decimal)amounts[nullArgs.SelectedAmountIndex]);
            }
            return Task.FromResult(CashbackAmount);
        }

        public override Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            // Only keys that are PaymentType values are kept. The index counts positions in this
            // filtered sequence, in the dictionary's enumeration order.
            var paymentTypes = getPaymentTypeSelectionBeginningEventArgs?.PaymentTypes?.Keys.OfType<PaymentType>().ToList();
            var nullArgs = getPaymentTypeSelectionBeginningEventArgs?.NullPinPadGetPaymentTypeSelectionBeginningEventArgs;
            if (nullArgs != null && paymentTypes != null && nullArgs.SelectedPaymentTypeIndex >= 0 && nullArgs.SelectedPaymentTypeIndex < paymentTypes.Count)
            {
                return Task.FromResult(paymentTypes[nullArgs.SelectedPaymentTypeIndex]);
            }
            return Task.FromResult(PaymentType);
        }

        public override Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            // Built only from the PinBlock and PinKsn fields.
            return Task.FromResult(new PinData(PinBlock, PinKsn));
        }

        public override Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs)
        {
            var nullArgs = getPostalCodeEntryBeginningEventArgs?.NullPinPadGetPostalCodeEntryBeginningEventArgs;
            return Task.FromResult(nullArgs != null ? nullArgs.EnteredPostalCode : PostalCode);
        }

        public override Task<SecurityCodeData> GetSecurityCodeEntryAsync(GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs)
        {
            var nullArgs = getSecurityCodeEntryBeginningEventArgs?.NullPinPadGetSecurityCodeEntryBeginningEventArgs;
            // When NullPinPad args are present, both the reason and the code come from them, even
            // if one of them is null.
            return Task.FromResult(nullArgs != null
                ? new SecurityCodeData(nullArgs.NotPresentReason, nullArgs.EnteredSecurityCode)
                : new SecurityCodeData(NotPresentReason, SecurityCode));
        }

        public override Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {
            // The same preset index answers both selection calls.
            return Task.FromResult(SelectionIndex);
        }

        public override Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request)
        {
            return Task.FromResult(SelectionIndex);
        }

        /// <summary>
        /// A short stroke of (x, y) points, two bytes each, in the byte order the format asks for.
        /// </summary>
        public override Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // With no request or no format, the points are written little-endian.
            var format = getSignatureEntryBeginningEventArgs?.Format ?? SignatureFormat.PointsLittleEndian;
            var bigEndian = format == SignatureFormat.PointsBigEndian;
            using (var stream = new MemoryStream())
            {
                foreach (var value in NullSignaturePoints)
                {
                    // Each coordinate becomes a 16-bit value with a zero high byte. For example,
                    // 30 is written as 30,0 little-endian and as 0,30 big-endian. Any format other
                    // than PointsBigEndian gets the little-endian layout.
                    stream.WriteByte(bigEndian ? (byte)0 : value);
                    stream.WriteByte(bigEndian ? value : (byte)0);
                }
                return Task.FromResult(new SignatureData(format, stream.ToArray()));
            }
        }

        public override Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request,
            GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            // The contract signature is the same canned stroke, and the contract request is not
            // read.
            return GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs);
        }

        public override Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs)
        {
            var nullArgs = getTipEntryBeginningEventArgs?.NullPinPadGetTipEntryBeginningEventArgs;
            return Task.FromResult(nullArgs != null ? nullArgs.EnteredAmount : TipAmount);
        }

        public override Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            var amounts = getTipSelectionBeginningEventArgs?.Amounts;
            var nullArgs = getTipSelectionBeginningEventArgs?.NullPinPadGetTipSelectionBeginningEventArgs;
            // Follows the same index rule as cashback selection but falls back to TipAmount, and
            // returns the chosen element without a cast.
            if (nullArgs != null && amounts != null && nullArgs.SelectedAmountIndex >= 0 && nullArgs.SelectedAmountIndex < amounts.Length)
            {
                return Task.FromResult(amounts[nullArgs.SelectedAmountIndex]);
            }
            return Task.FromResult(TipAmount);
        }

        public override Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs)
        {
            var nullArgs = getTotalConfirmationBeginningEventArgs?.NullPinPadGetTotalConfirmationBeginningEventArgs;
            // Confirms the total unless NullPinPad args are present with ConfirmAmount set to
            // false.
            return Task.FromResult(nullArgs == null || nullArgs.ConfirmAmount);
        }

        public override Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs)
        {
            // Returns 0 whatever the request offers.
            return Task.FromResult(0);
        }

        public override Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs)
        {
            var nullArgs = getWantCashbackBeginningEventArgs?.NullPinPadGetWantCashbackBeginningEventArgs;
            // The request's WantCashback wins over the field.
            return Task.FromResult(nullArgs != null ? nullArgs.WantCashback : WantCashback);
        }

        public override Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs)
        {
            // Every yes/no question is answered yes.
            return Task.FromResult(true);
        }

        public override Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request)
        {
            return Task.FromResult(true);
        }

        public override Task DisplayAsync(DisplayRequestDto request)
        {
            return Task.FromResult(0);
        }

        public override Task DisplayAsync(ScrollingDisplayData scrollingData)
        {
            return Task.FromResult(0);
        }

        protected override Task<bool> CheckConnectionAsync()
        {
            // False when there is no transport; otherwise the transport's own connected flag.
            return Task.FromResult(Transport != null && Transport.IsConnected);
        }

        /// <summary>
        /// Every prompt type can be asked; the answer is the preset input text.
        /// </summary>
        protected override void LoadInputPrompts(bool isCanada = false)
        {
            // Creates one prompt for each InputPromptType value, so a lookup by prompt type finds
            // an entry. isCanada does not change the set.
            InputPrompts = Enum.GetValues(typeof(InputPromptType)).Cast<InputPromptType>()
                .ToDictionary(promptType => promptType, promptType => (Prompt)new NullInputPrompt { PromptType = promptType });
        }

        protected override Task<string> GetInputAsync(Prompt prompt, InputFormatType? formatType)
        {
            // The prompt and the format are ignored, so every input gets the same text.
            return Task.FromResult(InputText);
        }

        /// <summary>
        /// A bare prompt that only carries its PromptType.
        /// </summary>
        private class NullInputPrompt : Prompt
        {
        }

        public override Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true)
        {
            return Task.FromResult(0);
        }

        public override Task SetRebootTimeAsync(IPinPadReset reset, TimeSpan rebootTime, bool waitForReboot = true)
        {
            return Task.FromResult(0);
        }

        public override Task<TimeSpan> GetRebootTimeAsync()
        {
            // Returns zero because SetRebootTimeAsync stores nothing.
            return Task.FromResult(TimeSpan.Zero);
        }

        public override Task<FleetDto> GetFleetPromptsAsync(List<SupportedFleetPrompts> fleetPromptList)
        {
            return Task.FromResult(new FleetDto());
        }

        public override Task<string> GetFleetPDSeqNumberAsync(bool isFleetEnabled = false)
        {
            return Task.FromResult(string.Empty);
        }

        public override Task<bool> IsCardInsertedAsync()
        {
            // A card is never reported as present, and the removal waits below report success at
            // once, ignoring their timeout and beep arguments.
            return Task.FromResult(false);
        }

        public override Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true)
        {
            return Task.FromResult(true);
        }

        public override Task<bool> CheckIfACardIsInsertedAsync()
        {
            return Task.FromResult(false);
        }

        public override Task<bool> WaitToRemoveCardAsync()
        {
            return Task.FromResult(true);
        }

        public override Task SetLanguage(LanguageCode language)
        {
            return Task.FromResult(0);
        }

        public override Task SoftResetAsync()
        {
            return Task.FromResult(0);
        }

        public override Task SetEmvTDataToResumeEmvAsync()
        {
            return Task.FromResult(0);
        }

        public override Task<bool> RemoveCardAsync()
        {
            return Task.FromResult(true);
        }

        public override Task ResetAsync()
        {
            return Task.FromResult(0);
        }

        public override Task RebootAsync(bool waitForRestart = true)
        {
            return Task.FromResult(0);
        }

        public override Task RefreshIdleScreenAsync()
        {
            return Task.FromResult(0);
        }

        public override Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null)
        {
            // The options are ignored; the scan succeeds with whatever Barcode holds at call time.
            return Task.FromResult(new BarcodeRead { Result = BarcodeReadResult.Success, Data = Barcode });
        }

        public override Task<PrintResult> Print(string printData)
        {
            // Printing reports success without using printData.
            return Task.FromResult(PrintResult.Success);
        }

        public override Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs)
        {
            return Task.FromResult(0);
        }

        public override Task ClearDisplayAsync()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Like the display calls above, this changes nothing on any screen.
        /// </summary>
        public override Task DisableFormAsync()
        {
            return Task.FromResult(0);
        }
    }
}
