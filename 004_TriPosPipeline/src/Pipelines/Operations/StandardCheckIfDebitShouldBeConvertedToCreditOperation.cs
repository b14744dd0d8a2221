/*
 * Changes a chip card's payment type from SalesDebit to SalesCredit under card-brand rules. Only
 * contact and contactless chip entries are examined, and any other entry mode leaves the payment
 * type as it is. A Mastercard debit verified by offline PIN becomes credit unless the lane setting
 * allows Maestro debit AIDs to stay debit. Other debit cards without entered PIN data become
 * credit, with an exception for Discover cards using a common US debit AID. Last, an Amex debit
 * becomes credit when the lane does not allow Amex debit.
 */
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Process standard debit conversion to credit operation.
    /// </summary>
    public class
        StandardCheckIfDebitShouldBeConvertedToCreditOperation : Operation<IStandardCheckIfDebitShouldBeConvertedToCreditDto>
    {
        /// <summary>
        /// Process operation asynchronously.
        /// </summary>
        /// <param name="data">Standard Check if Debit should be converted to credit data transfer object.</param>
        /// <returns>Task.</returns>
        public override async Task ExecuteAsync(IStandardCheckIfDebitShouldBeConvertedToCreditDto data)
        {
            if (data.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc
                || data.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                // The TLV tags and application identifier come from whichever chip card data type
                // matches the entry mode.
                TlvCollection tlvCollection = null;
                string applicationIdentifier = null;
                if (data.CardData.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                {
                    var contactIccCardData = data.CardData as ContactIccCardData;
                    tlvCollection = contactIccCardData.Tags;
                    applicationIdentifier = contactIccCardData.ApplicationIdentifier;
                }
                else if (data.CardData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                {
                    var contactlessIccCardData = data.CardData as ContactlessIccCardData;
                    tlvCollection = contactlessIccCardData.Tags;
                    applicationIdentifier = contactlessIccCardData.ApplicationIdentifier;
                }

                // The performed cardholder verification method is read from the chip tags. Only
                // the Mastercard branch uses it.
                var cvmPerformed = EmvUtility.GetCvmPerformed(tlvCollection, out _);

                // The brand is recognised from either the account number or the card's own logo.
                if (CardLogo.Get(data.AccountNumber) == "Mastercard"
                    || data.CardData.CardLogo == "Mastercard")
                {
                    if (data.PaymentType == PaymentType.SalesDebit && cvmPerformed == CvmPerformed.OfflinePin)
                    {
                        // Debit is kept only when the setting equals "true" (any letter case) and
                        // the AID is a Maestro debit AID. A missing setting always converts the
                        // payment to credit.
                        if (string.IsNullOrEmpty(data.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit) ||
                            !data.Lane.Config.Transaction.ProcessMaestroDebitAidWithOffLinePinCvmAsDebit.ToLowerInvariant().Equals("true") ||
                            !EmvUtility.IsAidMasterCardMaestroDebitAid(data.CardData))
                        {
                            data.PaymentType = PaymentType.SalesCredit;
                        }
                    }
                }
                else
                {
                    // Outside Mastercard, PIN data that is already present keeps the payment as
                    // debit regardless of the CVM.
                    if (data.PaymentType == PaymentType.SalesDebit
                        && data.CardPinData == null)
                    {
                        // A Discover card with a non-empty AID that is a common US debit AID stays
                        // debit even without a PIN.
                        if (!(data.CardData.CardLogo == "Discover"
                            && !string.IsNullOrEmpty(applicationIdentifier)
                            && EmvUtility.IsCommonUsDebitAid(applicationIdentifier)))
                        {
                            Log.Info($"Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.", data);
                            Log.Certification($"Debit was either identified or selected as the payment type, but is being changed to credit because no PIN was entered.");
                            data.PaymentType = PaymentType.SalesCredit;
                        }
                    }
                }

                // The Amex rule is skipped when the lane or its configuration is missing. It
                // applies after the brand rules above, so it only sees payments still marked
                // SalesDebit.
                if (data.Lane != null && data.Lane.Config != null && data.Lane.Config.Transaction != null)
                {
                    if (!data.Lane.Config.Transaction.IsAmexDebitAllowed 
                        && data.PaymentType == PaymentType.SalesDebit)
                    {
                        if (CardLogo.Get(data.AccountNumber) == "Amex"
                            || data.CardData.CardLogo == "Amex")
                        {
                            data.PaymentType = PaymentType.SalesCredit;
                        }
                    }
                }
            }

            await Task.FromResult(0);
        }
    }
}
