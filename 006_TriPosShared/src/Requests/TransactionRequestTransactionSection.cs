/*
 * Holds the transaction-level fields of a request as settable properties, with shallow cloning
 * from its base class.
 */
namespace TriPos.Shared.Requests
{
    using TriPos.Shared.Common;

    public class TransactionRequestTransactionSection : CloneShallowBase<TransactionRequestTransactionSection>
    {
        public AddressDto Address { get; set; }

        public string ApprovalNumber { get; set; }

        /// <summary>
        /// This is nullable, like SalesTaxAmount, so an unset value stays distinct from every real
        /// one. TipAmount, RequestedCashbackAmount and TransactionAmount default to zero instead.
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        
        public string ReferenceNumber { get; set; }

        public decimal? SalesTaxAmount { get; set; }

        public decimal TipAmount { get; set; }
        
		public decimal RequestedCashbackAmount { get; set; }

        public decimal TransactionAmount { get; set; }

        public string TransactionId { get; set; }

        public bool NonFinancialExpected { get; set; }

		public GiftProgramTypes GiftProgramType { get; set; }

		public string GiftCardProgram { get; set; }
	}
}
