/*
 * Holds the request values used to set up a card return. Application, Credentials, Transaction,
 * StoreCard, AutoRental and Fleet start as new instances, so callers can fill in their fields
 * without null checks. Lodging and the string fields start null, and PromptForSignature,
 * PaymentType, MarketCode and GiftProgramType keep their type defaults until set.
 */
using System;
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public class CardReturnInitializeDto : IRequestId
	{
		public ILaneContext Lane { get; set; }

		public string Action { get; set; }

		public ApplicationSection Application { get; set; } = new ApplicationSection();
		public CredentialsSection Credentials { get; set; } = new CredentialsSection();
		public string RequestId { get; set; }
		public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();
		public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
		public PaymentType PaymentType { get; set; }
		public MarketCodeDto MarketCode { get; set; }

		public string ClerkNumber { get; set; }
		public string CommercialCardCustomerCode { get; set; }

		public RecurringPaymentType? RecurringPaymentType { get; set; }

		public SubmissionType? SubmissionType { get; set; }

		public string NetworkTransactionID { get; set; }

		public string ShiftId { get; set; }

		public string TicketNumber { get; set; }

		public bool AllowPartialApprovals { get; set; }
		public bool CheckForDuplicateTransactions { get; set; }

		public StoreCardDto StoreCard { get; set; } = new StoreCardDto();

		public GiftProgramTypes GiftProgramType { get; set; }

		public string GiftCardProgram { get; set; }

		/// <summary>
		/// Unlike the neighbouring sections, Lodging has no initializer and stays null unless
		/// assigned.
		/// </summary>
		public LodgingDto Lodging { get; set; }

		public IAutoRentalDto AutoRental { get; set; } = new AutoRentalDto();

		public FleetDto Fleet { get; set; } = new FleetDto();
	}
}
