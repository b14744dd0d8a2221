/*
 * Simulates an EMV chip PIN pad for tests. It answers card entry, EMV continue, finalize and
 * required-tag calls from a fixed card profile plus settings that a local HTTP endpoint can change
 * while the pad runs. ConfigureAsync starts an HttpListener whose callback serves one request at a
 * time. Each PUT writes into the same fields and base properties that the Async methods read
 * later, so a test can change the pad's behaviour between transaction steps. GET, and every
 * successful data PUT, returns the whole pad as JSON. A /lock PUT makes GetCardEntryAsync spin
 * until /unlock, which lets a test hold the flow at card entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Once ConfigureAsync has run, the pad owns an HttpListener. StopConnection or Dispose closes
    /// it, which ends the request loop. Input types other than the two contact chip ones fall
    /// through to BaseNullPinPad for card entry and finalization.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ConfigurableNullPinPad : BaseNullPinPad, IDisposable
    {
        /// <summary>
        /// Decides which verification result bytes ContinueEmvTransactionAsync writes. It also
        /// decides whether that method attaches PIN data (OnlinePin) or a captured signature
        /// (Signature). None has no case of its own and takes the switch's default branch.
        /// </summary>
        public enum CardHolderVerificationMethod
        {
            None,
            OfflinePin,
            OnlinePin,
            Signature
        }

        /// <summary>
        /// Outcome of a generate-AC step. For the first step, each of the three values picks its
        /// own cryptogram information value. For the second step only Approved is distinct:
        /// Declined and GoOnline both produce the AAC value.
        /// </summary>
        public enum GenAcResult
        {
            Approved,
            Declined,
            GoOnline
        }

        /// <summary>
        /// These three single-byte arrays are selected by genAc1Result and genAc2Result. They are
        /// static, so every instance shares the same arrays.
        /// </summary>
        private static readonly byte[] CryptogramInformationDataAac = "00".HexToByteArray();
        private static readonly byte[] CryptogramInformationDataTc = "40".HexToByteArray();
        private static readonly byte[] CryptogramInformationDataArqc = "80".HexToByteArray();
        /// <summary>
        /// Used only to fill the matching entries of VisaTags. They are kept as named fields rather
        /// than written inline in that table.
        /// </summary>
        private static readonly byte[] AdditionalTerminalCapabilities = "F000F0F001".HexToByteArray();
        private static readonly byte[] InterfaceDeviceSerialNumber = Encoding.ASCII.GetBytes("81974889");
        private static readonly byte[] TerminalCapabilities = "E0B0C8".HexToByteArray();
        /// <summary>
        /// Twelve tags copied from VisaTags into each contact chip card entry result. VisaTags is
        /// read by indexer, so every tag listed here must have an entry there.
        /// </summary>
        private static readonly EmvTag[] GetCardEntryTags = new[]
        {
            EmvTag.ApplicationEffectiveDate,
            EmvTag.ApplicationExpirationDate,
            EmvTag.ApplicationIdentifierCard,
            EmvTag.ApplicationIdentifierTerminal,
            EmvTag.ApplicationLabel,
            EmvTag.ApplicationPreferredName,
            EmvTag.ApplicationPrimaryAccountNumber,
            EmvTag.ApplicationPrimaryAccountNumberSequenceNumber,
            EmvTag.CardholderName,
            EmvTag.PointOfServiceEntryMode,
            EmvTag.ServiceCode,
            EmvTag.Track2EquivalentData
        };
        /// <summary>
        /// Twenty-three tags appended from VisaTags to every ContinueEmvTransactionAsync response,
        /// after the ten computed ones. None repeats a computed tag. Together with GetCardEntryTags
        /// they cover all 35 VisaTags entries exactly once, so a tag added here also needs a
        /// VisaTags entry.
        /// </summary>
        private static readonly EmvTag[] ContinueEmvTransactionTags = new[]
        {
            EmvTag.AdditionalTerminalCapabilities,
            EmvTag.ApplicationInterchangeProfile,
            EmvTag.ApplicationPriorityIndicator,
            EmvTag.ApplicationTransactionCounter,
            EmvTag.ApplicationUsageControl,
            EmvTag.ApplicationVersionNumberCard,
            EmvTag.ApplicationVersionNumberTerminal,
            EmvTag.DedicatedFileName,
            EmvTag.FormFactorIndicator,
            EmvTag.InterfaceDeviceSerialNumber,
            EmvTag.IssuerActionCodeDefault,
            EmvTag.IssuerActionCodeDenial,
            EmvTag.IssuerActionCodeOnline,
            EmvTag.IssuerApplicationData,
            EmvTag.IssuerCodeTableIndex,
            EmvTag.IssuerCountryCode,
            EmvTag.TerminalCapabilities,
            EmvTag.TerminalType,
            EmvTag.TerminalVerificationResults,
            EmvTag.TransactionCategoryCode,
            EmvTag.TransactionSequenceCounter,
            EmvTag.TransactionStatusInformation,
            EmvTag.TransactionType
        };

        /// <summary>
        /// Fixed card profile behind card entry, continue and finalize; FinalizeTransactionAsync
        /// reads its transaction counter and terminal verification results entries as well.
        /// FormFactorIndicator and TransactionCategoryCode map to empty arrays, so both tags are
        /// present but carry no value bytes.
        /// </summary>
        private static readonly TlvCollection VisaTags = new TlvCollection()
        {
            {EmvTag.AdditionalTerminalCapabilities, AdditionalTerminalCapabilities},
            {EmvTag.ApplicationEffectiveDate, "090701".HexToByteArray()},
            {EmvTag.ApplicationExpirationDate, "221231".HexToByteArray()},
            {EmvTag.ApplicationIdentifierCard, "A0000000031010".HexToByteArray()},
            {EmvTag.ApplicationIdentifierTerminal, "A0000000031010".HexToByteArray()},
            {EmvTag.ApplicationInterchangeProfile, "5C00".HexToByteArray()},
            {EmvTag.ApplicationLabel, Encoding.ASCII.GetBytes("VISA CREDIT")},
            {EmvTag.ApplicationPreferredName, Encoding.ASCII.GetBytes("CREDITO DE VISA")},
            {EmvTag.ApplicationPrimaryAccountNumber, "4761739001010119".HexToByteArray()},
            {EmvTag.ApplicationPrimaryAccountNumberSequenceNumber, "01".HexToByteArray()},
            {EmvTag.ApplicationPriorityIndicator, "01".HexToByteArray()},
            {EmvTag.ApplicationTransactionCounter, "0001".HexToByteArray()},
            {EmvTag.ApplicationUsageControl, "FF00".HexToByteArray()},
            {EmvTag.ApplicationVersionNumberCard, "008C".HexToByteArray()},
            {EmvTag.ApplicationVersionNumberTerminal, "0096".HexToByteArray()},
            {EmvTag.CardholderName, Encoding.ASCII.GetBytes("VISA ACQUIRER TEST CARD 01")},
            {EmvTag.DedicatedFileName, "A0000000031010".HexToByteArray()},
            {EmvTag.FormFactorIndicator, new byte[]{}},
            {EmvTag.InterfaceDeviceSerialNumber, InterfaceDeviceSerialNumber},
            {EmvTag.IssuerActionCodeDefault, "F040008800".HexToByteArray()},
            {EmvTag.IssuerActionCodeDenial, "0010000000".HexToByteArray()},
            {EmvTag.IssuerActionCodeOnline, "F040009800".HexToByteArray()},
            {EmvTag.IssuerApplicationData, "06010A03A00000".HexToByteArray()},
            {EmvTag.IssuerCodeTableIndex, "01".HexToByteArray()},
            {EmvTag.IssuerCountryCode, "0840".HexToByteArray()},
            {EmvTag.PointOfServiceEntryMode, "05".HexToByteArray()},
            {EmvTag.ServiceCode, "0221".HexToByteArray()},
            {EmvTag.TerminalCapabilities, TerminalCapabilities},
            {EmvTag.TerminalType, "22".HexToByteArray()},
            {EmvTag.TerminalVerificationResults, "0080008000".HexToByteArray()},
            {EmvTag.Track2EquivalentData, "4761739001010119D22122011758928889".HexToByteArray()},
            {EmvTag.TransactionCategoryCode, new byte[]{}},
            {EmvTag.TransactionSequenceCounter, "00000001".HexToByteArray()},
            {EmvTag.TransactionStatusInformation, "E800".HexToByteArray()},
            {EmvTag.TransactionType, "00".HexToByteArray()}
        };

        /// <summary>
        /// Stays null until the first ConfigureAsync creates it. That is why StopConnection and
        /// Dispose both use the null-conditional call before closing it.
        /// </summary>
        private HttpListener httpListener;
        /// <summary>
        /// genAc1Result, genAc2Result and cardHolderVerificationMethod are public fields. They are
        /// set by the defaults, by PUT /emv or /all, or directly by test code. They are read only
        /// while an EMV step runs, so a change affects the next call only.
        /// </summary>
        public GenAcResult genAc1Result;
        public GenAcResult genAc2Result;
        public CardHolderVerificationMethod cardHolderVerificationMethod;
        /// <summary>
        /// Returned by GetRequiredEmvTagsAsync. It starts null and is replaced only by a non-empty
        /// list from /emvrequiredtags or /all. ConfigurableNullPinPadDefaults leaves it alone, so
        /// once set it cannot be cleared over HTTP.
        /// </summary>
        public List<Tuple<EmvTag, byte[]>> requiredEmvTagsAndValues;
        /// <summary>
        /// Written on the listener's callback thread by /lock and /unlock. It is read inside
        /// PauseWhileLocked's loop on whichever thread calls GetCardEntryAsync.
        /// </summary>
        private bool stayLocked;
        /// <summary>
        /// Static, so every instance in the process reports the same GUID serial number. Where a
        /// NullPinPadTransport is used, that GUID is also the transport Id.
        /// </summary>
        private static readonly string serialNumber = Guid.NewGuid().ToString();
        private bool disposed;

        public override PinPadType Type { get { return PinPadType.Null; } }

        public ConfigurableNullPinPad()
            : this(PinPadTransportFactory.CreateNullTransport())
        {
        }

        /// <summary>
        /// The base constructor runs first, then the defaults are applied and the serial number is
        /// set. The transport Id is aligned with SerialNumber only when the transport really is a
        /// NullPinPadTransport; any other transport is left as it is.
        /// </summary>
        public ConfigurableNullPinPad(IPinPadTransport transport)
            : base(transport)
        {
            ConfigurableNullPinPadDefaults();
            SerialNumber = serialNumber;

            var nullTransport = transport as NullPinPadTransport;
            if (nullTransport != null)
            {
                nullTransport.Id = SerialNumber;
            }
        }

        /// <summary>
        /// Busy-waits, without sleeping or yielding, until stayLocked is false; with the flag clear
        /// it returns at once. Only GetCardEntryAsync calls it, before looking at the input type,
        /// so a lock holds card entry for every input type, including the ones handed to the base
        /// class.
        /// </summary>
        private void PauseWhileLocked()
        {
            while (stayLocked)
            {
            }
        }

        /// <summary>
        /// Restores the simulated card, PIN, amounts, selections and EMV choices to fixed values;
        /// the constructor and PUT /resetconfig both run it. It does not touch
        /// requiredEmvTagsAndValues, stayLocked, Track2EquivalentData, EncryptedData,
        /// EncryptedDataKsn, Encryption, or any capability flag beyond the three set at the end, so
        /// those keep their last values across a reset.
        /// </summary>
        public void ConfigurableNullPinPadDefaults()
        {
            KeyedEncrypted = "CE6F1C9FADE16525EA7FD6786D7829272B49E328DBF82330";
            KeyedExpirationDate = "2512";
            KeyedKsn = "629949010000668013F9";
            KeyedPan = "4895280000000006";
            KeyedPanMasked = "489528******0006";
            KeyedSecurityCode = "123";
            PinBlock = "0123456789ABCDEF";
            PinKsn = "B08B000C000000000000";
            Track1 = "B4895280000000006^GLOBAL PAYMENTS TEST CARD/^2512101";
            Track1Encrypted = "6851E9E227F9F79A48A17D95357C64198E8CC114D20BCB7403DAB355C91F93FFAFA3B34D47CE229CEDD7FA95D34190E2E25D0AD8777EA1F7";
            Track1Ksn = "6299490100002F60125A";
            Track1Masked = "B489528******0006^GLOBAL PAYMENTS TEST CARD/^2512101***********************";
            Track2Encrypted = "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C";
            Track2Ksn = "6299490100002F60125A";
            Track2Masked = "489528******0006=2512101*************";
            // The default input type is contactless, which is neither contact chip type. Card
            // entry and finalization therefore go to the base class until a test switches the type
            // to a contact chip one.
            PinPadCardInputType = NullPinPadCardInputType.ContactlessIccCardEntry;
            PostalCode = "85028";
            SecurityCode = "123";
            WantCashback = true;
            CashbackAmount = 10.00m;
            TipAmount = 1.23m;
            PaymentType = PaymentType.Credit;
            Track2 = "4895280000000006=2512101";
            Track3 = string.Empty;
            NotPresentReason = SecurityCodeNotPresentReason.Illegible;
            InputText = "1234";
            SelectionIndex = 0;
            Barcode = "012345678905";
            // With these defaults the first generate AC goes online and the second approves.
            // Offline PIN is reported as the verification method, so ContinueEmvTransactionAsync
            // attaches neither PIN data nor a signature.
            genAc1Result = GenAcResult.GoOnline;
            genAc2Result = GenAcResult.Approved;
            cardHolderVerificationMethod = CardHolderVerificationMethod.OfflinePin;

            CanDoContactIccCardEntry = true;
            CanDoSignatureEntry = false;
            CanDoSelection = true;
        }

        /// <summary>
        /// Starts the listener at most once per instance, guarded by IsConfigured, so later calls
        /// do nothing. The event argument is never read and the returned task is already complete.
        /// If StartHttpListener throws, IsConfigured stays false and a later call tries again.
        /// Because StopConnection does not reset IsConfigured, a closed listener is not restarted
        /// by calling this again.
        /// </summary>
        public override Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            if (!IsConfigured)
            {
                StartHttpListener();
                IsConfigured = true;
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// First waits out any lock. Input types other than ContactIccCardEntry and
        /// EncryptedContactIccCardEntry then go to the base class. Both chip branches fill a new
        /// TlvCollection with the twelve GetCardEntryTags values from VisaTags. The encrypted
        /// branch goes on to add the payload, KSN and encryption kind last set through /emv or
        /// /all.
        /// </summary>
        public override Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            PauseWhileLocked();

            if (PinPadCardInputType != NullPinPadCardInputType.ContactIccCardEntry &&
                PinPadCardInputType != NullPinPadCardInputType.EncryptedContactIccCardEntry)
            {
                return base.GetCardEntryAsync(getCardEntryBeginningEventArgs);
            }

            if (PinPadCardInputType == NullPinPadCardInputType.ContactIccCardEntry)
            {
                var data = new ContactIccCardData()
                {
                    Tags = new TlvCollection()
                };
                foreach (var getCardEntryTag in GetCardEntryTags)
                {
                    data.Tags.Add(getCardEntryTag, VisaTags[getCardEntryTag]);
                }
                return Task.FromResult((CardData)data);
            }

            if (PinPadCardInputType == NullPinPadCardInputType.EncryptedContactIccCardEntry)
            {
                var data = new EncryptedContactIccCardData()
                {
                    Tags = new TlvCollection()
                };
                foreach (var getCardEntryTag in GetCardEntryTags)
                {
                    data.Tags.Add(getCardEntryTag, VisaTags[getCardEntryTag]);
                }

                // Overwrites the VisaTags track 2 value copied just above. Whatever
                // Track2EquivalentData holds at this moment is used, even if no /emv or /all
                // request ever set it.
                data.Tags[EmvTag.Track2EquivalentData] = Track2EquivalentData;
                data.EncryptedData = EncryptedData;
                data.EncryptedDataKsn = EncryptedDataKsn;
                data.Encryption = Encryption;

                return Task.FromResult((CardData)data);
            }

            return Task.FromResult((CardData)null);
        }

        /// <summary>
        /// Builds the response for the first generate-AC step; a null argument is replaced by a
        /// Continue args object before any amount is read. Ten computed tags come first, then the
        /// 23 ContinueEmvTransactionTags values from VisaTags. PIN data or a signature is added
        /// only for OnlinePin or Signature. Unlike FinalizeTransactionAsync, the card input type is
        /// not checked here, so this runs the same way for every input type.
        /// </summary>
        public override async Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            continueEmvTransactionBeginningEventArgs = continueEmvTransactionBeginningEventArgs ?? new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Continue);
            // Each amount becomes whole cents, written as a 12-digit zero-padded decimal string
            // and passed to HexToByteArray. For example, 12.34 gives 1234 and "000000001234".
            // Convert.ToInt32 rounds halves to even, so 1234.5 cents becomes 1234. It throws
            // OverflowException when the cent value is beyond Int32 range.
            var amountAuthorized = string.Format("{0:D12}", Convert.ToInt32(continueEmvTransactionBeginningEventArgs.TotalAmount * 100)).HexToByteArray();
            var amountOther = string.Format("{0:D12}", Convert.ToInt32(continueEmvTransactionBeginningEventArgs.OtherAmount * 100)).HexToByteArray();

            // All three bytes start at zero and each branch sets only the bytes it names. For
            // OnlinePin and Signature, the second and third bytes stay zero.
            var cardHolderVerificationResults = new byte[3];
            switch (cardHolderVerificationMethod)
            {
                case CardHolderVerificationMethod.OfflinePin:
                    cardHolderVerificationResults[0] = 4;
                    cardHolderVerificationResults[2] = 2;
                    break;
                case CardHolderVerificationMethod.OnlinePin:
                    cardHolderVerificationResults[0] = 2;
                    break;
                case CardHolderVerificationMethod.Signature:
                    cardHolderVerificationResults[0] = 30;
                    break;
                default:
                    cardHolderVerificationResults[0] = 63;
                    break;
            }

            byte[] cryptogramInformationData;
            // GoOnline, and any value not listed, takes the default branch and yields the ARQC
            // value.
            switch (genAc1Result)
            {
                case GenAcResult.Approved:
                    cryptogramInformationData = CryptogramInformationDataTc;
                    break;
                case GenAcResult.Declined:
                    cryptogramInformationData = CryptogramInformationDataAac;
                    break;
                default:
                    cryptogramInformationData = CryptogramInformationDataArqc;
                    break;
            }

            // The enum's numeric value is written as at least four decimal digits with leading
            // zeros, so 124 becomes "0124". The currency code below is formatted the same way.
            var terminalCountryCode = string.Format("{0:D4}", (int)continueEmvTransactionBeginningEventArgs.CountryCode).HexToByteArray();
            var transactionCurrencyCode = string.Format("{0:D4}", (int)continueEmvTransactionBeginningEventArgs.CurrencyCode).HexToByteArray();
            // Both values come from separate DateTime.Now reads in local time, each written as six
            // digits before conversion.
            var transactionDate = DateTime.Now.ToString("yyMMdd").HexToByteArray();
            var transactionTime = DateTime.Now.ToString("HHmmss").HexToByteArray();
            // These are fixed, so every response carries the same unpredictable number and
            // application cryptogram whatever the amount or date.
            var unpredictableNumber = new byte[]{18, 52, 86, 120};
            var applicationCryptogram = new byte[]{1, 35, 69, 103, 137, 171, 205, 239};

            ContinueEmvTransactionData responseData = new ContinueEmvTransactionData()
            {
                Tags = new TlvCollection
                {
                    {EmvTag.AmountAuthorisedNumeric, amountAuthorized},
                    {EmvTag.AmountOtherNumeric, amountOther},
                    {EmvTag.ApplicationCryptogram, applicationCryptogram},
                    {EmvTag.CardholderVerificationMethodResults, cardHolderVerificationResults},
                    {EmvTag.CryptogramInformationData, cryptogramInformationData},
                    {EmvTag.TerminalCountryCode, terminalCountryCode},
                    {EmvTag.TransactionCurrencyCode, transactionCurrencyCode},
                    {EmvTag.TransactionDate, transactionDate},
                    {EmvTag.TransactionTime, transactionTime},
                    {EmvTag.UnpredictableNumber, unpredictableNumber},
                }
            };

            // The ten computed tags and these 23 are distinct, so Add never receives the same tag
            // twice for one response.
            foreach (var requiredTag in ContinueEmvTransactionTags)
            {
                responseData.Tags.Add(requiredTag, VisaTags[requiredTag]);
            }

            if (cardHolderVerificationMethod == CardHolderVerificationMethod.OnlinePin)
            {
                // Uses PinBlock and PinKsn as they are at call time, last set by the defaults,
                // /pindata or /all.
                responseData.PinData = new PinData(PinBlock, PinKsn);
            }

            if (cardHolderVerificationMethod == CardHolderVerificationMethod.Signature)
            {
                // The signature event args are passed through exactly as received, null included.
                responseData.Signature = await GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs);
            }

            return responseData;
        }

        /// <summary>
        /// Input types other than the two contact chip ones go to the base class with the original
        /// arguments, before the null replacement below. For chip types, Approved on the args picks
        /// the authorization response code and genAc2Result picks TC or AAC. The counter and
        /// verification results come from VisaTags. Issuer application data and status information
        /// use values of their own, and IssuerScriptResults is present but empty.
        /// </summary>
        public override async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            if (PinPadCardInputType != NullPinPadCardInputType.ContactIccCardEntry &&
                PinPadCardInputType != NullPinPadCardInputType.EncryptedContactIccCardEntry)
            {
                return await base.FinalizeTransactionAsync(finalizeTransactionEventArgs, getSignatureEntryBeginningEventArgs);
            }

            finalizeTransactionEventArgs = finalizeTransactionEventArgs ?? new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue);

            var applicationCryptogram = "00000000000000".HexToByteArray();
            // Only the Approved flag on the args decides this code; genAc2Result does not. A test
            // can therefore pair an approved host response with a card-side AAC, or the reverse.
            var authorizationResponseCode = (finalizeTransactionEventArgs.Approved ? "3030" : "3035").HexToByteArray();

            byte[] cryptogramInformationData;
            switch (genAc2Result)
            {
                case GenAcResult.Approved:
                    cryptogramInformationData = CryptogramInformationDataTc;
                    break;
                default:
                    cryptogramInformationData = CryptogramInformationDataAac;
                    break;
            }

            // These two differ from the VisaTags IssuerApplicationData and
            // TransactionStatusInformation values that ContinueEmvTransactionAsync returns. The
            // finalize result therefore carries its own values for both tags.
            var issuerApplicationData = "06010A03600000".HexToByteArray();
            var transactionStatusInformation = "F800".HexToByteArray();

            return new FinalizedTransactionData()
            {
                Tags = new TlvCollection()
                {
                    {EmvTag.ApplicationCryptogram, applicationCryptogram},
                    {EmvTag.ApplicationTransactionCounter, VisaTags[EmvTag.ApplicationTransactionCounter]},
                    {EmvTag.AuthorisationResponseCode, authorizationResponseCode},
                    {EmvTag.CryptogramInformationData, cryptogramInformationData},
                    {EmvTag.IssuerApplicationData, issuerApplicationData},
                    {EmvTag.IssuerScriptResults, new byte[]{}},
                    {EmvTag.TerminalVerificationResults, VisaTags[EmvTag.TerminalVerificationResults]},
                    {EmvTag.TransactionStatusInformation, transactionStatusInformation},
                }
            };
        }

        private void StartHttpListener()
        {
            httpListener = new HttpListener();
            httpListener.Prefixes.Add("http://localhost:7000/");
            httpListener.Prefixes.Add("http://127.0.0.1:7000/");
            httpListener.Start();
            httpListener.BeginGetContext(BeginGetContextCallback, null);
        }

        /// <summary>
        /// Handles exactly one request, then asks for the next context, so requests are served one
        /// after another and never in parallel. The method name is lower-cased, so "PUT" and "put"
        /// both match; anything other than GET or PUT gets 405. Once the listener is closed,
        /// EndGetContext throws ObjectDisposedException. That exception is swallowed, and because
        /// BeginGetContext is not reached again, the loop stops.
        /// </summary>
        private void BeginGetContextCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                var httpListenerContext = httpListener.EndGetContext(asynchronousResult);
                var httpListenerRequest = httpListenerContext.Request;

                switch (httpListenerRequest.HttpMethod.ToLower())
                {
                    case "put":
                        HandlePut(httpListenerContext, httpListenerRequest);
                        break;
                    case "get":
                        HandleGet(httpListenerContext, httpListenerRequest);
                        break;
                    default:
                        SendErrorResponse(httpListenerContext, HttpStatusCode.MethodNotAllowed, $"'{httpListenerRequest.HttpMethod}' is an invalid method");
                        break;
                }

                // Re-arming happens only after the handler returns, which keeps one request in
                // flight. A handler that blocks, for example while reading a slow body, delays
                // every later request.
                httpListener.BeginGetContext(BeginGetContextCallback, null);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Serializes the whole pad with Json.NET's default settings. The class has no
        /// DataContract, so public properties and public fields such as genAc1Result appear in the
        /// output. The request body is not read.
        /// </summary>
        private void HandleGet(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            string responseMessage = JsonConvert.SerializeObject(this);
            SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
        }

        private void HandlePut(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            // RawUrl is lower-cased and must match a key exactly. A query string or a trailing
            // slash makes the path unknown and leads to a 400 reply.
            var command = httpListenerRequest.RawUrl.ToLower();

            // Commands that carry a JSON body. Each handler writes its own success or error
            // response, so the method returns right after the call. These dictionaries are rebuilt
            // on every request.
            var httpRequests = new Dictionary<string, Action<HttpListenerContext, HttpListenerRequest>>()
            {
                {"/carddata", HandleSetCardData},
                {"/pindata", HandleSetPinData},
                {"/postalcode", HandleSetPostalCode},
                {"/cashback", HandleSetCashback},
                {"/tip", HandleSetTip},
                {"/paymenttype", HandleSetPaymentType},
                {"/emv", HandleSetEmv},
                {"/emvrequiredtags", HandleSetEmvRequiredTags},
                {"/flags", HandleSetFlags},
                {"/all", HandleSettingAllData},
            };

            if (httpRequests.ContainsKey(command))
            {
                httpRequests[command](httpListenerContext, httpListenerRequest);
                return;
            }

            // These actions ignore the request body and reply with "Success", or with 400 and the
            // exception message. /resetconfig runs the same defaults that the constructor applies.
            var httpRequestMethods = new Dictionary<string, Action>()
            {
                {"/resetconfig", ConfigurableNullPinPadDefaults},
                {"/lock", Lock},
                {"/unlock", Unlock},
            };

            if (httpRequestMethods.ContainsKey(command))
            {
                try
                {
                    httpRequestMethods[command]();
                    SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, "Success");
                }
                catch (Exception e)
                {
                    SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, e.Message);
                }
                return;
            }

            SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, $"'{command}' is an invalid action");
        }

        /// <summary>
        /// Sets the flag that PauseWhileLocked waits on. Locking twice is the same as locking once,
        /// and a single /unlock releases it.
        /// </summary>
        private void Lock()
        {
            stayLocked = true;
        }

        private void Unlock()
        {
            stayLocked = false;
        }

        /// <summary>
        /// The switch has only a default branch, so the Action value never changes the result. A
        /// null argument becomes a Skip args object and behaves the same way. The configured pairs
        /// are copied in list order into a new collection, and an empty collection comes back when
        /// no list was set. Duplicate tags in the list reach Add as they come.
        /// </summary>
        public override Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            var tlvCollection = new TlvCollection();
            getRequiredEmvTagsBeginningEventArgs = getRequiredEmvTagsBeginningEventArgs ?? new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.Skip);
            switch (getRequiredEmvTagsBeginningEventArgs.Action)
            {
                default:
                    if (!requiredEmvTagsAndValues.IsEmptyOrNull())
                    {
                        foreach (var emvTagAndValue in requiredEmvTagsAndValues)
                        {
                            tlvCollection.Add(emvTagAndValue.Item1, emvTagAndValue.Item2);
                        }
                    }
                    break;
            }

            return Task.FromResult(tlvCollection);
        }

        /// <summary>
        /// Closes the listener if ConfigureAsync created it, which ends the request loop through
        /// the swallowed ObjectDisposedException. IsConfigured is left as it is, so ConfigureAsync
        /// will not open a new listener afterwards.
        /// </summary>
        public override void StopConnection()
        {
            httpListener?.Close();
        }

        /// <summary>
        /// Applies a partial card data update by reflection. For each property of
        /// ConfigurableNullPinPadCardData with a non-null value, the instance field of the same
        /// name on the runtime type is written. Three names are mapped by hand instead: the keyed
        /// security code goes to SecurityCode, the not-present reason to NotPresentReason, and the
        /// input type to the PinPadCardInputType property. Keys left out of the JSON stay null and
        /// are skipped, so those values survive.
        /// </summary>
        private void HandleSetCardData(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        // Json.NET honours the DataContract names, so the keys are the DataMember
                        // names such as keyedPan, matched case-insensitively on read. An empty
                        // body deserializes to null; data.GetType() then throws, and the request
                        // ends in 400.
                        var data = jsonSerializer.Deserialize<ConfigurableNullPinPadCardData>(jsonReader);
                        var properties = data.GetType().GetProperties();

                        foreach (var property in properties)
                        {
                            // The order in which properties are applied follows GetProperties. Any
                            // failure part-way leaves the earlier writes in place, with no
                            // rollback.
                            var value = property.GetValue(data);

                            if (value == null)
                            {
                                continue;
                            }

                            var propertyName = property.Name;
                            // GetField returns null when no field of that name exists. The null is
                            // used only in the else branch, where SetValue's
                            // NullReferenceException stops the loop and becomes a 400 reply.
                            var field = this.GetType().GetField(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                            if (propertyName == "KeyedSecurityCode")
                            {
                                // The keyed security code value is written to SecurityCode, so
                                // /carddata never changes the KeyedSecurityCode set by the
                                // defaults.
                                SecurityCode = (string)value;
                            }
                            else if (propertyName == "KeyedSecurityCodeNotPresentReason")
                            {
                                if (data.KeyedSecurityCodeNotPresentReason != null)
                                {
                                    // The nullable enums are unwrapped and cast before they go
                                    // through the property setters, instead of being written by
                                    // reflection like the other properties.
                                    NotPresentReason = (SecurityCodeNotPresentReason)data.KeyedSecurityCodeNotPresentReason;
                                }
                            }
                            else if (propertyName == "PinPadCardInputType")
                            {
                                if (data.PinPadCardInputType != null)
                                {
                                    PinPadCardInputType = (NullPinPadCardInputType)data.PinPadCardInputType;
                                }
                            }
                            else
                            {
                                field.SetValue(this, value);
                            }
                        }

                        // The reply shows the state after every applied property, in the same JSON
                        // shape that GET returns.
                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Reads the body once into a string, then deserializes it separately into every settings
        /// type. One JSON object can therefore carry card, PIN, postal code, cashback, tip, payment
        /// type, EMV, required tag and flag keys together, and each type picks up only its own
        /// keys. Sections are applied in that order with the same rules as the single-purpose
        /// handlers. An exception in one section leaves the earlier ones applied and answers 400.
        /// </summary>
        private void HandleSettingAllData(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    // Result blocks the listener callback thread until the whole body has been
                    // read. That is acceptable here because requests are already served one at a
                    // time.
                    var requestMessage = streamReader.ReadToEndAsync().Result;
                    var cardData = JsonConvert.DeserializeObject<ConfigurableNullPinPadCardData>(requestMessage);
                    var properties = cardData.GetType().GetProperties();

                    foreach (var property in properties)
                    {
                        var value = property.GetValue(cardData);

                        if (value == null)
                        {
                            continue;
                        }

                        var propertyName = property.Name;
                        var field = this.GetType().GetField(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                        if (propertyName == "KeyedSecurityCode")
                        {
                            SecurityCode = (string)value;
                        }
                        else if (propertyName == "KeyedSecurityCodeNotPresentReason")
                        {
                            if (cardData.KeyedSecurityCodeNotPresentReason != null)
                            {
                                NotPresentReason = (SecurityCodeNotPresentReason)cardData.KeyedSecurityCodeNotPresentReason;
                            }
                        }
                        else if (propertyName == "PinPadCardInputType")
                        {
                            if (cardData.PinPadCardInputType != null)
                            {
                                PinPadCardInputType = (NullPinPadCardInputType)cardData.PinPadCardInputType;
                            }
                        }
                        else
                        {
                            field.SetValue(this, value);
                        }
                    }

                    var pinDatas = JsonConvert.DeserializeObject<ConfigurableNullPinPadPinData>(requestMessage);
                    // Because of ??, a missing or null key keeps the current value. An empty
                    // string, however, is applied.
                    PinBlock = pinDatas.PinBlock ?? PinBlock;
                    PinKsn = pinDatas.PinKsn ?? PinKsn;

                    var postalCode = JsonConvert.DeserializeObject<ConfigurableNullPinPadPostalCode>(requestMessage);
                    PostalCode = postalCode.PostalCode ?? PostalCode;

                    var cashback = JsonConvert.DeserializeObject<ConfigurableNullPinPadCashback>(requestMessage);
                    // Each nullable value is applied only when the JSON had it. For example, a
                    // body holding only cashbackAmount 5 changes the amount and leaves
                    // WantCashback as it was.
                    if (cashback.WantCashback.HasValue)
                    {
                        WantCashback = cashback.WantCashback.Value;
                    }

                    if (cashback.CashbackAmount.HasValue)
                    {
                        CashbackAmount = cashback.CashbackAmount.Value;
                    }

                    var tip = JsonConvert.DeserializeObject<ConfigurableNullPinPadTip>(requestMessage);
                    if (tip.TipAmount.HasValue)
                    {
                        TipAmount = tip.TipAmount.Value;
                    }

                    var paymentType = JsonConvert.DeserializeObject<ConfigurableNullPinPadPaymentType>(requestMessage);
                    if (paymentType.PaymentType.HasValue)
                    {
                        PaymentType = paymentType.PaymentType.Value;
                    }

                    var data = JsonConvert.DeserializeObject<ConfigurableNullPinPadEmv>(requestMessage);
                    if (data.GenAc1Result.HasValue)
                    {
                        genAc1Result = data.GenAc1Result.Value;
                    }

                    if (data.GenAc2Result.HasValue)
                    {
                        genAc2Result = data.GenAc2Result.Value;
                    }

                    if (data.CardHolderVerificationMethod.HasValue)
                    {
                        cardHolderVerificationMethod = data.CardHolderVerificationMethod.Value;
                    }

                    // A missing or empty track 2 array, or a null or empty string, leaves the old
                    // value. None of these four settings can be cleared through /all once it is
                    // set. Json.NET reads the byte array from a base64 string.
                    if (data.Track2EquivalentData != null && data.Track2EquivalentData.Length > 0)
                    {
                        Track2EquivalentData = data.Track2EquivalentData;
                    }

                    if (!string.IsNullOrEmpty(data.EncryptedData))
                    {
                        EncryptedData = data.EncryptedData;
                    }

                    if (!string.IsNullOrEmpty(data.EncryptedDataKsn))
                    {
                        EncryptedDataKsn = data.EncryptedDataKsn;
                    }

                    if (data.Encryption.HasValue)
                    {
                        Encryption = data.Encryption.Value;
                    }

                    var emvRequiredTags = JsonConvert.DeserializeObject<ConfigurableNullPinPadEmvRequiredTags>(requestMessage);
                    // A missing or empty list keeps the previous tags.
                    if (emvRequiredTags.RequiredTags != null && emvRequiredTags.RequiredTags.Count > 0)
                    {
                        requiredEmvTagsAndValues = emvRequiredTags.RequiredTags;
                    }

                    // Flags are set through GetProperty rather than GetField. Each flag name must
                    // therefore match a settable bool property of the pad; if one does not, the
                    // null lookup throws and the reply is 400.
                    var flags = JsonConvert.DeserializeObject<ConfigurableNullPinPadFlags>(requestMessage);
                    var flagProperties = flags.GetType().GetProperties();
                    foreach (var property in flagProperties)
                    {
                        var value = property.GetValue(flags);

                        if (value == null)
                        {
                            continue;
                        }

                        var propertyName = property.Name;
                        var field = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        field.SetValue(this, value);
                    }

                    var responseMessage = JsonConvert.SerializeObject(this);
                    SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// PinBlock and PinKsn are each replaced only when the body supplies a non-null value. The
        /// new pair is used the next time ContinueEmvTransactionAsync runs with OnlinePin.
        /// </summary>
        private void HandleSetPinData(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var data = jsonSerializer.Deserialize<ConfigurableNullPinPadPinData>(jsonReader);
                        PinBlock = data.PinBlock ?? PinBlock;
                        PinKsn = data.PinKsn ?? PinKsn;

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// A missing or null postalCode key keeps the current postal code; an empty string is
        /// applied.
        /// </summary>
        private void HandleSetPostalCode(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var data = jsonSerializer.Deserialize<ConfigurableNullPinPadPostalCode>(jsonReader);
                        PostalCode = data.PostalCode ?? PostalCode;

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// The two cashback values are applied independently. WantCashback can be switched off
        /// without sending an amount, and the amount can be changed without touching WantCashback.
        /// </summary>
        private void HandleSetCashback(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var cashback = jsonSerializer.Deserialize<ConfigurableNullPinPadCashback>(jsonReader);
                        if (cashback.WantCashback.HasValue)
                        {
                            WantCashback = cashback.WantCashback.Value;
                        }

                        if (cashback.CashbackAmount.HasValue)
                        {
                            CashbackAmount = cashback.CashbackAmount.Value;
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Changes TipAmount only when tipAmount is present; any decimal the JSON holds is
        /// accepted, negative values included.
        /// </summary>
        private void HandleSetTip(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var data = jsonSerializer.Deserialize<ConfigurableNullPinPadTip>(jsonReader);
                        if (data.TipAmount.HasValue)
                        {
                            TipAmount = data.TipAmount.Value;
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Json.NET reads the enum from either its name or its number. An unknown name throws
        /// during deserialization, which is answered with 400.
        /// </summary>
        private void HandleSetPaymentType(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var paymentType = jsonSerializer.Deserialize<ConfigurableNullPinPadPaymentType>(jsonReader);
                        if (paymentType.PaymentType.HasValue)
                        {
                            PaymentType = paymentType.PaymentType.Value;
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Follows the same rules as the EMV section of /all. Null or empty strings and arrays are
        /// ignored, so once set these values cannot be cleared over HTTP, and /resetconfig does not
        /// reset them. A new cardHolderVerificationMethod decides whether the next
        /// ContinueEmvTransactionAsync attaches PIN data or a signature.
        /// </summary>
        private void HandleSetEmv(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var data = jsonSerializer.Deserialize<ConfigurableNullPinPadEmv>(jsonReader);
                        if (data.GenAc1Result.HasValue)
                        {
                            genAc1Result = data.GenAc1Result.Value;
                        }

                        if (data.GenAc2Result.HasValue)
                        {
                            genAc2Result = data.GenAc2Result.Value;
                        }

                        if (data.CardHolderVerificationMethod.HasValue)
                        {
                            cardHolderVerificationMethod = data.CardHolderVerificationMethod.Value;
                        }

                        if (data.Track2EquivalentData != null && data.Track2EquivalentData.Length > 0)
                        {
                            Track2EquivalentData = data.Track2EquivalentData;
                        }

                        if (!string.IsNullOrEmpty(data.EncryptedData))
                        {
                            EncryptedData = data.EncryptedData;
                        }

                        if (!string.IsNullOrEmpty(data.EncryptedDataKsn))
                        {
                            EncryptedDataKsn = data.EncryptedDataKsn;
                        }

                        if (data.Encryption.HasValue)
                        {
                            Encryption = data.Encryption.Value;
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// The outer key is requiredTagAndValue. Json.NET builds each Tuple from its Item1 and
        /// Item2 keys, with Item2 given as base64. A missing or empty list is ignored, so existing
        /// tags cannot be removed this way.
        /// </summary>
        private void HandleSetEmvRequiredTags(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var emvRequiredTags = jsonSerializer.Deserialize<ConfigurableNullPinPadEmvRequiredTags>(jsonReader);
                        if (emvRequiredTags.RequiredTags != null && emvRequiredTags.RequiredTags.Count > 0)
                        {
                            requiredEmvTagsAndValues = emvRequiredTags.RequiredTags;
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Every flag present in the body is written through the matching property setter. Flags
        /// left out stay as they are, and the result echoes the full pad state.
        /// </summary>
        private void HandleSetFlags(HttpListenerContext httpListenerContext, HttpListenerRequest httpListenerRequest)
        {
            try
            {
                using (var streamReader = new StreamReader(httpListenerRequest.InputStream))
                {
                    using (var jsonReader = new JsonTextReader(streamReader))
                    {
                        var jsonSerializer = new JsonSerializer();
                        var flags = jsonSerializer.Deserialize<ConfigurableNullPinPadFlags>(jsonReader);
                        var properties = flags.GetType().GetProperties();
                        foreach (var property in properties)
                        {
                            var value = property.GetValue(flags);

                            if (value == null)
                            {
                                continue;
                            }

                            var propertyName = property.Name;
                            var field = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                            field.SetValue(this, value);
                        }

                        var responseMessage = JsonConvert.SerializeObject(this);
                        SendSuccessResponse(httpListenerContext, HttpStatusCode.OK, responseMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                SendErrorResponse(httpListenerContext, HttpStatusCode.BadRequest, exception.Message);
            }
        }

        /// <summary>
        /// Content-Length is set before the body is written, and disposing the output stream
        /// completes the response. The content type is text/plain even when the body is JSON from
        /// SerializeObject.
        /// </summary>
        private void SendSuccessResponse(HttpListenerContext httpListenerContext, HttpStatusCode httpStatusCode, string message)
        {
            var httpListenerResponse = httpListenerContext.Response;
            httpListenerResponse.StatusCode = (int)httpStatusCode;
            httpListenerResponse.ContentType = "text/plain";

            var buffer = Encoding.UTF8.GetBytes(message);
            httpListenerResponse.ContentLength64 = buffer.Length;
            using (var output = httpListenerResponse.OutputStream)
            {
                output.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Follows the same steps as SendSuccessResponse. Callers pass 400 or 405 together with the
        /// exception or validation message as the body.
        /// </summary>
        private void SendErrorResponse(HttpListenerContext httpListenerContext, HttpStatusCode httpStatusCode, string message)
        {
            var httpListenerResponse = httpListenerContext.Response;
            httpListenerResponse.StatusCode = (int)httpStatusCode;
            httpListenerResponse.ContentType = "text/plain";

            var buffer = Encoding.UTF8.GetBytes(message);
            httpListenerResponse.ContentLength64 = buffer.Length;
            using (var output = httpListenerResponse.OutputStream)
            {
                output.Write(buffer, 0, buffer.Length);
            }
        }

        #region IDisposable
        /// <summary>
        /// No finalizer is declared, so the listener is closed only through this call or
        /// StopConnection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops. A derived class that overrides this
        /// must call the base version, or the listener stays open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    httpListener?.Close();
                }

                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// The request body for /carddata and the first section of /all. Every member is a
        /// reference type or nullable, so an absent key can be skipped. Apart from the three mapped
        /// by hand, each property name must equal an instance field name on the pad.
        /// </summary>
        [DataContract(Name = "cardData")]
        public class ConfigurableNullPinPadCardData
        {
            [DataMember(Name = "keyedEncrypted")]
            public string KeyedEncrypted { get; set; }
            [DataMember(Name = "keyedExpirationDate")]
            public string KeyedExpirationDate { get; set; }
            [DataMember(Name = "keyedKsn")]
            public string KeyedKsn { get; set; }
            [DataMember(Name = "keyedPan")]
            public string KeyedPan { get; set; }
            [DataMember(Name = "keyedPanMasked")]
            public string KeyedPanMasked { get; set; }
            [DataMember(Name = "keyedSecurityCode")]
            public string KeyedSecurityCode { get; set; }
            /// <summary>
            /// Nullable, so an absent key can be told apart from the enum's first value. It is
            /// unwrapped before NotPresentReason is assigned.
            /// </summary>
            [DataMember(Name = "keyedSecurityCodeNotPresentReason")]
            public SecurityCodeNotPresentReason? KeyedSecurityCodeNotPresentReason { get; set; }
            [DataMember(Name = "track1")]
            public string Track1 { get; set; }
            [DataMember(Name = "track2")]
            public string Track2 { get; set; }
            [DataMember(Name = "track3")]
            public string Track3 { get; set; }
            [DataMember(Name = "track1Encrypted")]
            public string Track1Encrypted { get; set; }
            [DataMember(Name = "track1Ksn")]
            public string Track1Ksn { get; set; }
            [DataMember(Name = "track1Masked")]
            public string Track1Masked { get; set; }
            [DataMember(Name = "track2Encrypted")]
            public string Track2Encrypted { get; set; }
            [DataMember(Name = "track2Ksn")]
            public string Track2Ksn { get; set; }
            [DataMember(Name = "track2Masked")]
            public string Track2Masked { get; set; }
            [DataMember(Name = "pinPadCardInputType")]
            public NullPinPadCardInputType? PinPadCardInputType { get; set; }
            [DataMember(Name = "inputText")]
            public string InputText { get; set; }
            /// <summary>
            /// Written by reflection as a boxed int, so the pad field of this name must accept an
            /// int.
            /// </summary>
            [DataMember(Name = "selectionIndex")]
            public int? SelectionIndex { get; set; }
            [DataMember(Name = "barcode")]
            public string Barcode { get; set; }
        }

        /// <summary>
        /// Body for /pindata and part of /all. Either member may be left out, and only the ones
        /// present change the pad.
        /// </summary>
        [DataContract(Name = "pinData")]
        public class ConfigurableNullPinPadPinData
        {
            [DataMember(Name = "pinBlock")]
            public string PinBlock { get; set; }
            [DataMember(Name = "pinKsn")]
            public string PinKsn { get; set; }
        }

        /// <summary>
        /// Body for /postalcode and part of /all, with a single optional member.
        /// </summary>
        [DataContract(Name = "postalCode")]
        public class ConfigurableNullPinPadPostalCode
        {
            [DataMember(Name = "postalCode")]
            public string PostalCode { get; set; }
        }

        /// <summary>
        /// Body for /cashback and part of /all. Nullable members let a request change one value
        /// without resending the other.
        /// </summary>
        [DataContract(Name = "cashback")]
        public class ConfigurableNullPinPadCashback
        {
            [DataMember(Name = "wantCashback")]
            public bool? WantCashback { get; set; }
            [DataMember(Name = "cashbackAmount")]
            public decimal? CashbackAmount { get; set; }
        }

        /// <summary>
        /// Body for /tip and part of /all. A missing tipAmount leaves TipAmount untouched.
        /// </summary>
        [DataContract(Name = "tip")]
        public class ConfigurableNullPinPadTip
        {
            [DataMember(Name = "tipAmount")]
            public decimal? TipAmount { get; set; }
        }

        /// <summary>
        /// Body for /paymenttype and part of /all. A missing paymentType leaves PaymentType
        /// untouched.
        /// </summary>
        [DataContract(Name = "paymentType")]
        public class ConfigurableNullPinPadPaymentType
        {
            [DataMember(Name = "paymentType")]
            public PaymentType? PaymentType { get; set; }
        }

        /// <summary>
        /// Body for /emv and part of /all. It drives the generate-AC outcomes, the verification
        /// method and the encrypted chip card entry values.
        /// </summary>
        [DataContract(Name = "emv")]
        public class ConfigurableNullPinPadEmv
        {
            [DataMember(Name = "genAc1Result")]
            public GenAcResult? GenAc1Result { get; set; }
            [DataMember(Name = "genAc2Result")]
            public GenAcResult? GenAc2Result { get; set; }
            /// <summary>
            /// These four keys are PascalCase while the rest are camelCase. Json.NET matches names
            /// case-insensitively on read, so either spelling is accepted.
            /// </summary>
            [DataMember(Name = "Track2EquivalentData")]
            public byte[] Track2EquivalentData { get; set; }
            [DataMember(Name = "EncryptedData")]
            public string EncryptedData { get; set; }
            [DataMember(Name = "EncryptedDataKsn")]
            public string EncryptedDataKsn { get; set; }
            [DataMember(Name = "Encryption")]
            public EmvDataEncryption? Encryption { get; set; }
            [DataMember(Name = "cardHolderVerificationMethod")]
            public CardHolderVerificationMethod? CardHolderVerificationMethod { get; set; }
        }

        /// <summary>
        /// Body for /emvrequiredtags and part of /all. Its list becomes requiredEmvTagsAndValues as
        /// it is, in the same order.
        /// </summary>
        [DataContract(Name = "emvRequiredTags")]
        public class ConfigurableNullPinPadEmvRequiredTags
        {
            /// <summary>
            /// The JSON key is requiredTagAndValue, not the property name, for both
            /// /emvrequiredtags and /all.
            /// </summary>
            [DataMember(Name = "requiredTagAndValue")]
            public List<Tuple<EmvTag, byte[]>> RequiredTags { get; set; }
        }

        /// <summary>
        /// Body for /flags and the last section of /all. Each name must equal a settable bool
        /// property on the pad, because the handlers look it up with GetProperty; null values are
        /// skipped.
        /// </summary>
        [DataContract(Name = "flags")]
        public class ConfigurableNullPinPadFlags
        {
            [DataMember(Name = "CanDoCashbackEntry")]
            public bool? CanDoCashbackEntry { get; set; }
            [DataMember(Name = "CanDoCashbackSelection")]
            public bool? CanDoCashbackSelection { get; set; }
            [DataMember(Name = "CanDoContactIccCardEntry")]
            public bool? CanDoContactIccCardEntry { get; set; }
            [DataMember(Name = "CanDoContactlessIccCardEntry")]
            public bool? CanDoContactlessIccCardEntry { get; set; }
            [DataMember(Name = "CanDoContactlessMsdCardEntry")]
            public bool? CanDoContactlessMsdCardEntry { get; set; }
            [DataMember(Name = "CanDoConvenienceFeeConfirmation")]
            public bool? CanDoConvenienceFeeConfirmation { get; set; }
            [DataMember(Name = "CanDoKeyedCardEntry")]
            public bool? CanDoKeyedCardEntry { get; set; }
            [DataMember(Name = "CanDoPaymentTypeSelection")]
            public bool? CanDoPaymentTypeSelection { get; set; }
            [DataMember(Name = "CanDoPinEntry")]
            public bool? CanDoPinEntry { get; set; }
            [DataMember(Name = "CanDoPostalCodeEntry")]
            public bool? CanDoPostalCodeEntry { get; set; }
            [DataMember(Name = "CanDoSecurityCodeEntry")]
            public bool? CanDoSecurityCodeEntry { get; set; }
            [DataMember(Name = "CanDoSelection")]
            public bool? CanDoSelection { get; set; }
            [DataMember(Name = "CanDoSignatureEntry")]
            public bool? CanDoSignatureEntry { get; set; }
            [DataMember(Name = "CanDoSurchargeConfirmation")]
            public bool? CanDoSurchargeConfirmation { get; set; }
            [DataMember(Name = "CanDoSwipedCardEntry")]
            public bool? CanDoSwipedCardEntry { get; set; }
            [DataMember(Name = "CanDoTipEntry")]
            public bool? CanDoTipEntry { get; set; }
            [DataMember(Name = "CanDoTipSelection")]
            public bool? CanDoTipSelection { get; set; }
            [DataMember(Name = "CanDoTotalConfirmation")]
            public bool? CanDoTotalConfirmation { get; set; }
            [DataMember(Name = "CanDoWantCashback")]
            public bool? CanDoWantCashback { get; set; }
            [DataMember(Name = "CanDoYesNo")]
            public bool? CanDoYesNo { get; set; }
            [DataMember(Name = "CanDoInputEntry")]
            public bool? CanDoInputEntry { get; set; }
        }
    }
}
