/*
 * Request to reverse a transaction by its id. It carries amounts, payment type, lane bookkeeping
 * fields and terminal and PIN pad details. Card data, EMV settings and store card information are
 * included for reversals that need them.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Payments;

namespace TriPos.Shared.Models
{
    public class ReversalRequestDto : RequestBaseDto
    {
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }

        public string ClerkNumber { get; set; }

        /// <summary>
        /// This configuration carries only the market code. Partial-approval and duplicate-check
        /// settings sit directly on this request below.
        /// </summary>
        public TransactionIdRequestConfigurationDto Configuration { get; set; }

        public decimal ConvenienceFeeAmount { get; set; }

        public PaymentType PaymentType { get; set; }

        public string ReferenceNumber { get; set; }

        public string ShiftId { get; set; }

        public string TicketNumber { get; set; }


        public decimal TransactionAmount { get; set; }


        public string TransactionId { get; set; }



        public string NetworkTransactionID { get; set; }

        public CurrencyCodeDto CurrencyCode { get; set; }

        public bool IsPartial { get; set; }

        public CardData CardData { get; set; }

        public string TerminalEMVKernelVersion { get; set; }

        public string TerminalModel { get; set; }

        public string TerminalSerialNumber { get; set; }
        public PinPadCapability PinPadCapability { get; set; }

        public string TerminalEnvironmentCode { get; set; }

        public string TerminalType { get; set; }

        public bool EmvEnabled { get; set; }

        /// <summary>
        /// Plain bools here, unlike the nullable flags in the request configuration, so leaving
        /// them unset means false.
        /// </summary>
        public bool AllowPartialApprovals { get; set; }

        public bool DuplicateCheckDisable { get; set; }

        public StoreCardDto StoreCard { get; set; }

        /// <summary>
        /// Kept as a plain int, so an unset value reads as 0.
        /// </summary>
        public int EbtTypeIndex { get; set; }

        public TransactionTokenTypeDto GetTokentype { get; set; }
    }
}
