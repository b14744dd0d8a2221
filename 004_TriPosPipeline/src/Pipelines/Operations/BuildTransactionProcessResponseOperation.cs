/*
 * Builds the TransactionProcessResponse for a finished transaction from the pipeline DTO and
 * stores it in data.Response. It first copies card and transaction data, such as the masked
 * account number, amounts, entry mode, FSA status and BIN attributes. If a host response exists,
 * it then layers the host's results on top and adjusts status and approved amount by the post-host
 * offline result. For EMV DTOs it adds chip data last. The order matters: host values may
 * overwrite earlier ones, and the EMV step reads the StatusCode, EntryMode and
 * Processor.HostResponseCode that the earlier steps set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;

using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class BuildTransactionProcessResponseOperation : Operation<IBuildTransactionProcessResponseDto>
    {
        /// <summary>
        /// All work runs synchronously. Task.FromResult(0) only hands back an already completed
        /// task to satisfy the async signature.
        /// </summary>
        public override Task ExecuteAsync(IBuildTransactionProcessResponseDto data)
        {
            data.Response = BuildResponse(data.HostResponse, data);
            return Task.FromResult(0);
        }

        /// <summary>
        /// With a null host response, the host fields, StatusCode and PinVerified are left as the
        /// new TransactionProcessResponse initialises them. The EMV step then works from those
        /// initial values.
        /// </summary>
        private TransactionProcessResponse BuildResponse(IHostResponse hostResponse, IBuildTransactionProcessResponseDto data)
        {
            var processResponse = new TransactionProcessResponse();

            PopulateTransactionResponseWithTransactionData(processResponse, data);

            if (hostResponse != null)
            {
                PopulateTransactionResponseWithHostResponseData(hostResponse, processResponse, data);
            }

            if (data is IBuildEmvTransactionProcessResponseDto emvData)
            {
                PopulateTransactionResponseWithEmvData(processResponse, emvData);
            }

            
            return processResponse;
        }

        private void PopulateTransactionResponseWithTransactionData(TransactionProcessResponse processResponse, IBuildTransactionProcessResponseDto data)
        {
            // Masking with 0 leading and 4 trailing digits keeps only the last four digits
            // readable. BinValue is copied only when there is an account number. A non-blank
            // masked number from the host later replaces this value.
            if (!string.IsNullOrWhiteSpace(data.AccountNumber))
            {
                processResponse.AccountNumber = data.AccountNumber.Mask(firstDigitsToDisplay: 0, lastDigitsToDisplay: 4);
                processResponse.BinValue = data.BinValue;
            }

            processResponse.CardHolderName = data.CardHolderName;
            processResponse.PaymentType = data.PaymentType;
            processResponse.CashbackAmount = data.CashbackAmount;
            processResponse.ConvenienceFeeAmount = data.ConvenienceFeeAmount;
            processResponse.CreditSaleSignatureThresholdAmount = data.CreditSaleSignatureThresholdAmount;
            // Unimatrix always reports CAD, whatever currency code the lane config holds. Every
            // other processor uses the configured code.
            processResponse.CurrencyCode = data.Lane.Config.Host.Processor == ProcessorName.Unimatrix 
                ? CurrencyCodeDto.Cad
                : data.Lane.Config.Transaction.CurrencyCode;
            processResponse.CountryCode = data.Lane.Config.Transaction.CountryCode;
            processResponse.DebitAccountType = data.DebitAccountType;

            // Language is copied only when card data exists. Otherwise it is left unset.
            if (data.CardData != null)
            {
                processResponse.Language = data.CardData.Language;
            }

            processResponse.CreditSurchargeAmount = data.CreditSurchargeAmount;
            // The raw entry mode string becomes an enum here. The fallback check below may still
            // replace Swiped with MagStripeFallback.
            processResponse.EntryMode = data.EntryMode.ParseToEnum<TransactionDataEntryModeDto>();
            processResponse.SignatureData = data.SignatureData;
            processResponse.SignatureStatusCodeDto = data.SignatureStatusCodeDto;
            processResponse.SubTotalAmount = data.OriginalAmount;
            processResponse.TipAmount = data.TipAmount;
            processResponse.TotalAmount = data.TotalAmount;
            processResponse.ExpirationMonth = data.ExpirationMonth;
            processResponse.ExpirationYear = data.ExpirationYear;


            // EBTType is filled only for EBT payments, so other payment types never carry a stale
            // EBT value.
            if (processResponse.PaymentType == PaymentType.Ebt)
            {
                processResponse.EBTType = data.EbtType;
            }

            // Fallback refinement applies only to swiped entries on EMV data; without a host
            // response the configured processor is used.
            if (data is IBuildEmvTransactionProcessResponseDto emvDataFallback)
            {
                if (emvDataFallback.EmvFallback != EmvFallbackType.None)
                {
                    // Only a Swiped entry mode is reconsidered. Chip or contactless entry modes
                    // stay as parsed even when fallback was flagged.
                    if (processResponse.EntryMode.Equals(TransactionDataEntryModeDto.Swiped))
                    {
                        processResponse.EntryMode = DetermineFallbackVsSwiped(emvDataFallback.EmvFallback,
                            data.HostResponse?.ProcessorName ?? data.Lane.Config.Host.Processor, data.HostResponse?.HostCardLogo);
                    }
                }
            }

            // && binds tighter than ||, so this reads as "healthcare data with values" or either
            // FSA identify transaction type. Then a BIN entry gives FsaHealthcareCard or
            // NonFsaHealthcareCard by capability, no BIN entry gives FsaCardNoBinEntry, and
            // everything else gives NoFsaCard.
            if (data.Healthcare != null && data.Healthcare.HasValues ||
                 data.TransactionType == TransactionType.IdentifyFsaCard ||
                 data.TransactionType == TransactionType.IdentifySaleFsaCard)
            {
                if (data.HasBinEntry)
                {
                    processResponse.FsaCard = data.IsCardHealthcareCapable ? FsaCardUsed.FsaHealthcareCard : FsaCardUsed.NonFsaHealthcareCard;
                }
                else
                {
                    processResponse.FsaCard = FsaCardUsed.FsaCardNoBinEntry;
                }
            }
            else
            {
                processResponse.FsaCard = FsaCardUsed.NoFsaCard;
            }

            var binFlags = BinFlag.None;

            // Quick-chip BIN flags are used only when quick chip is enabled in config, actually
            // used and not pre-read. The comma-separated names are parsed case-insensitively and
            // OR-ed together, so "A,B" becomes A | B. Enum.Parse throws on an unknown or empty
            // name.
            if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.IsQuickChipEnabledInConfig && ! data.Lane.QuickChipData.PreRead && data.Lane.QuickChipData.QuickChip)
            {
                binFlags = data.Lane.QuickChipData.BinAttributes.Split(',').Select(obj =>
                    (BinFlag)Enum.Parse(typeof(BinFlag), obj, true)).Aggregate(BinFlag.None, (first, next) => first | next);
            }
            else if (data.GetType().GetProperty("BinFlags") != null)
            {
                binFlags = (BinFlag)data.GetType().GetProperty("BinFlags").GetValue(data, null);
            }

            // When no flags are set, BinAttributes is left untouched. Otherwise every BinFlag
            // except None gets an entry, true when its name appears in the flags' string form. So
            // A | B marks A and B true and every other flag false.
            if (binFlags != BinFlag.None)
            {
                foreach (BinFlag flag in Enum.GetValues(typeof(BinFlag)).Cast<BinFlag>().Except(new[] { BinFlag.None }))
                {
                    processResponse.BinAttributes.Add(flag.ToString(), binFlags.ToString().Contains(flag.ToString()));
                }
            }
        }

        /// <summary>
        /// Precondition: fallback must have occurred, else this throws. The result starts as
        /// MagStripeFallback and only becomes Swiped through one of the two branches below.
        /// </summary>
        private TransactionDataEntryModeDto DetermineFallbackVsSwiped(EmvFallbackType emvDataFallbackType, ProcessorName hostResponseProcessorName, string hostResponseHostCardLogo)
        {
        
            if (emvDataFallbackType == EmvFallbackType.None)
            {
                throw new Exception("Erroneous call to DetermineFallbackVsSwiped.  Emv fallback did not occur.");
            }

            //  Setting to fallback... if set to swipe, will be overwritten

            var swipeVsFallback = TransactionDataEntryModeDto.MagStripeFallback;

            // "Host Card Logo" is "Discover"
            
            if (hostResponseProcessorName == ProcessorName.Express)
            {
                // For Express, the card logo alone decides. string.Equals is ordinal and
                // case-sensitive, so only exactly "Discover" gives Swiped, and a null logo stays
                // fallback.
                if (hostResponseHostCardLogo!= null && hostResponseHostCardLogo.Equals("Discover"))
                {
                    swipeVsFallback = TransactionDataEntryModeDto.Swiped;
                }
            }
            else if (emvDataFallbackType == EmvFallbackType.EmvFallbackSwiped
                     && hostResponseProcessorName != ProcessorName.Fdms 
                     && hostResponseProcessorName != ProcessorName.FdmsPromptPay
                     && hostResponseProcessorName != ProcessorName.Worldpay
                     && hostResponseProcessorName != ProcessorName.Moneris
                     )
            {
                // For any other processor, EmvFallbackSwiped gives Swiped unless the processor is
                // Fdms, FdmsPromptPay, Worldpay or Moneris. For example, Elavon gives Swiped,
                // while Worldpay stays MagStripeFallback.
                swipeVsFallback = TransactionDataEntryModeDto.Swiped;
            }

            return swipeVsFallback;
        }

        /// <summary>
        /// These six tags are the subset that FilterEmvTags returns for approved chip transactions
        /// on Worldpay, Moneris or Elavon.
        /// </summary>
        private readonly List<EmvTag> _filteredTagList = new List<EmvTag>()
        {
            EmvTag.ApplicationIdentifierCard,
            EmvTag.AuthorisationResponseCode,
            EmvTag.TerminalVerificationResults,
            EmvTag.TransactionStatusInformation,
            EmvTag.IssuerApplicationData,
            EmvTag.CardholderVerificationMethodResults
        };


        /// <summary>
        /// Emv is cleared first, so it stays null when the transaction type is not EMV-capable or
        /// the card data is not the ICC type the entry mode implies. Contactless entry needs
        /// ContactlessIccCardData and any other entry needs ContactIccCardData; a mismatched type
        /// casts to null and the method returns.
        /// </summary>
        internal void PopulateTransactionResponseWithEmvData(TransactionProcessResponse processResponse, IBuildEmvTransactionProcessResponseDto data)
        {
            processResponse.Emv = null;

            if (!IsEmvSupportedTransactionType(data))
                return;

            var cardData = data.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessChip
                               ? data.CardData as ContactlessIccCardData
                               : data.CardData as ContactIccCardData as IIccCardData;

            if (cardData == null)
                return;

            EmvTag[] responseTags = null;

            // A contactless chip transaction with host response code "65" is recast as
            // NoResponseReceived. This comes before tag selection, so such a response gets neither
            // tag set.
            if (processResponse.EntryMode == TransactionDataEntryModeDto.ContactlessChip && processResponse.Processor.HostResponseCode == "65")
            {
                processResponse.StatusCode = TransactionFlowStatus.NoResponseReceived;
            }

            // Tag choice follows the final status: DeclineAddTerminal takes the required decline
            // tags and Approved takes the processor-filtered tags. Any other status passes null to
            // EmvDto.
            if (processResponse.StatusCode == TransactionFlowStatus.DeclineAddTerminal)
            {
                responseTags = EmvDto.RequiredDeclinedEmvTags;
            }
            else if (processResponse.StatusCode == TransactionFlowStatus.Approved)
            {
                responseTags = FilterEmvTags(data);
            }

            processResponse.Emv = new EmvDto(cardData, responseTags, data.Lane.Config.Emv);

            if (data != null)
            {
                var emvData = data;
                processResponse.Emv.PinBypassed = emvData.PinBypassed;
            }
        }

        /// <summary>
        /// Filters the tags to return only required data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        internal EmvTag[] FilterEmvTags(IBuildEmvTransactionProcessResponseDto data)
        {
            // Returns an empty array unless the host processor is Worldpay, Moneris or Elavon.
            // Those three get a fresh array copy of _filteredTagList, so callers cannot change the
            // list. data.HostResponse must be set before this is called.
            var responseTags = new EmvTag[0];

            if (data.HostResponse.ProcessorName == ProcessorName.Worldpay
                || data.HostResponse.ProcessorName == ProcessorName.Moneris
                || data.HostResponse.ProcessorName == ProcessorName.Elavon)
            {
                responseTags = _filteredTagList.ToArray();

            }

            return responseTags;
        }

        private void PopulateTransactionResponseWithHostResponseData(IHostResponse hostResponse, TransactionProcessResponse processResponse, IBuildTransactionProcessResponseDto data)
        {
            processResponse.ApprovedAmount = hostResponse.HostApprovedAmount;
            processResponse.ApprovalNumber = hostResponse.HostApprovalNumber;
            processResponse.CardLogo = hostResponse.HostCardLogo;
            processResponse.NetworkLabel = hostResponse.NetworkLabel;
            processResponse.PaymentAccountId = hostResponse.HostPaymentAccountId;
            processResponse.PaymentAccountReferenceNumber = hostResponse.HostPaymentAccountReferenceNumber;
            processResponse.PaymentBrand = hostResponse.HostPaymentBrand;
            processResponse.TransactionId = hostResponse.HostTransactionId;
            // Timestamps use the round-trip "O" format. A failed host request has no trustworthy
            // host time, so the local current time is used instead.
            processResponse.TransactionDateTime = hostResponse.HostRequestFailed ? DateTime.Now.ToString("O") : hostResponse.HostTransactionDateTime.ToString("O");
            // The TriPos host response code supplies both the parsed enum and its text
            // description.
            processResponse.ProcessorResponseCode = hostResponse.TriPosHostResponseCode.ParseToEnum< ProcessorResponseCodeDto>();
            processResponse.ProcessorResponseCodeDescription = hostResponse.TriPosHostResponseCode.ToString();
            processResponse.Processor.ExpressResponseCode = hostResponse.ExpressResponseCode;
            processResponse.Processor.ExpressResponseMessage = hostResponse.ExpressResponseMessage;
            processResponse.Processor.HostResponseCode = hostResponse.HostResponseCode;
            processResponse.Processor.HostResponseMessage = hostResponse.HostResponseMessage;
            processResponse.Processor.RawResponse = hostResponse.HostRawResponse;
            processResponse.Processor.RawRequest = hostResponse.HostRawRequest;
            processResponse.Processor.ProcessorReferenceNumber = hostResponse.HostReferenceNumber;
            processResponse.Processor.ProcessorRequestFailed = hostResponse.HostRequestFailed;
            processResponse.Processor.ProcessorRequestWasApproved = hostResponse.HostRequestWasApproved;
            processResponse.Processor.ProcessorName = hostResponse.ProcessorName;
            processResponse.BalanceAmount = hostResponse.BalanceAmount;
            processResponse.BalanceCurrencyCode = hostResponse.BalanceCurrencyCode;
            processResponse.GiftPointsBalance = hostResponse.GiftPointsBalance;
            processResponse.GiftRewardLevel = hostResponse.GiftRewardLevel;

            // The fields guarded this way keep their earlier values when the host sends a blank.
            // In particular, the locally masked account number survives unless the host supplies
            // its own masked number.
            if (!string.IsNullOrWhiteSpace(hostResponse.NetworkTransactionId))
            {
                processResponse.NetworkTransactionID = hostResponse.NetworkTransactionId;
            }

            processResponse.ForeignTransactionAmount = hostResponse.ForeignTransactionAmount;
            processResponse.ForeignCurrencyCode = hostResponse.ForeignCurrencyCode;
            processResponse.ConversionRate = hostResponse.ConversionRate;
            processResponse.DCCRequested = hostResponse.DCCRequested;
            processResponse.IsApproved = hostResponse.IsApproved;
            processResponse.Processor.Logs = hostResponse.LogMessages;

            if (!string.IsNullOrWhiteSpace(hostResponse.HostCardNumberMasked))
            {
                processResponse.AccountNumber = hostResponse.HostCardNumberMasked;
            }

            if (!string.IsNullOrWhiteSpace(hostResponse.TokenId))
            {
                processResponse.TokenId = hostResponse.TokenId;
            }

            if (!string.IsNullOrWhiteSpace(hostResponse.TokenProvider))
            {
                processResponse.TokenProvider = hostResponse.TokenProvider;
            }

            if (!string.IsNullOrWhiteSpace(hostResponse.GiftPointsBalance))
            {
                processResponse.GiftPointsBalance = hostResponse.GiftPointsBalance;
            }

            if (!string.IsNullOrWhiteSpace(hostResponse.GiftRewardLevel))
            {
                processResponse.GiftRewardLevel = hostResponse.GiftRewardLevel;
            }

            // PinVerified is set before the status switch and reads the host's own StatusCode and
            // IsApproved, not the overridden values below.
            SetPinVerifiedResult(processResponse, hostResponse, data);

            // The post-host offline result overrides the host outcome. Declined and
            // Approved_Switch_OK both force not-approved with a 0 amount, under DeclinePostOffline
            // and DeclineAddTerminal respectively. Stand_in forces approval, keeping the host
            // status only when the host approved and otherwise using Approved. Any other result
            // keeps the host status, and the amount is zeroed when the host did not approve.
            switch (data.PostHostProcessingResult)
            {
                case OfflineProcessingResult.Declined:
                    processResponse.StatusCode = TransactionFlowStatus.DeclinePostOffline;
                    processResponse.IsApproved = false;
                    processResponse.ApprovedAmount = 0m;
                    break;
                case OfflineProcessingResult.Stand_in:
                    processResponse.StatusCode = hostResponse.HostRequestWasApproved ? hostResponse.StatusCode : TransactionFlowStatus.Approved;
                    processResponse.IsApproved = true;
                    break;
                case OfflineProcessingResult.Approved_Switch_OK:
                    processResponse.StatusCode = TransactionFlowStatus.DeclineAddTerminal;
                    processResponse.IsApproved = false;
                    processResponse.ApprovedAmount = 0m;
                    break;
                default:
                    processResponse.StatusCode = hostResponse.StatusCode;
                    processResponse.ApprovedAmount = hostResponse.HostRequestWasApproved ? hostResponse.HostApprovedAmount : default(decimal);
                    break;
            }
            
        }

        /// <summary>
        /// PIN counts as verified if the DTO already says so, or if PIN data was sent online and
        /// the host approved. Example: PIN data present and host approved, but status
        /// PendingOfflineProcessing, gives false unless data.PinVerified is true.
        /// </summary>
        private void SetPinVerifiedResult (TransactionProcessResponse processResponse, IHostResponse hostResponse, IBuildTransactionProcessResponseDto data)
        {
            processResponse.PinVerified = data.PinVerified || (PinSentOnline(hostResponse, data) && PinVerifiedOnline(hostResponse));
        }

        private bool PinSentOnline(IHostResponse hostResponse, IBuildTransactionProcessResponseDto data)
        {
            // A PendingOfflineProcessing status means the PIN never reached the host, so host
            // approval cannot vouch for it.
            return hostResponse.StatusCode != TransactionFlowStatus.PendingOfflineProcessing && data.CardPinData != null;
        }

        private bool PinVerifiedOnline(IHostResponse hostResponse)
        {
            return hostResponse.IsApproved;
        }

        /// <summary>
        /// Only PreAuthorization, Credit, Sale and CardSale carry EMV data in the response. Any
        /// other type, such as Return, leaves Emv null.
        /// </summary>
        private bool IsEmvSupportedTransactionType(IBuildTransactionProcessResponseDto data)
        {
            return data.TransactionType == TransactionType.PreAuthorization
                || data.TransactionType == TransactionType.Credit
                || data.TransactionType == TransactionType.Sale
                || data.TransactionType == TransactionType.CardSale;
        }
    }
}
