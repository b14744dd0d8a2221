using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    /// <summary>
    /// Card-range lookup result. The account-type flags are independent bools, and nothing here
    /// keeps them mutually exclusive, so for example Debit and Prepaid can both be true. The type
    /// does not derive from BaseResponseDto, so it declares the shared reply fields itself.
    /// </summary>
    public class BinQueryResponseDto : IHostTransactionProcessorResponse
    {
        public BinQueryResponseDto()
        {
            Processor = new ProcessorDto();
        }

        // Return True payment account is not gift, ebt, hsafsa, fleet, or wic
        public bool Check { get; set; }

        // Return True if payment account is commercial credit
        public bool Commercial { get; set; }

        // Return True if payment account is credit 
        public bool Credit { get; set; }

        // Return True if payment account is debit
        public bool Debit { get; set; }

        // Return True if payment account is food stamp
        public bool Ebt { get; set; }

        // Return True if payment account is Fleet
        public bool Fleet { get; set; }

        // Return True if payment account is gift
        public bool Gift { get; set; }

        // Return True if payment account is Health Savings Account
        public bool HsaFsa { get; set; }

        // Return True if payment account is International BIN
        public bool InternationalBin { get; set; }

        // Return True if payment account is PinLessBillPay
        public bool PinLessBillPay { get; set; }

        // Return True if payment account is prepaid
        public bool Prepaid { get; set; }

        // Return True if payment account is wic
        public bool Wic { get; set; }

        /// Debit Product Durbin Regulation
        public DurbinBinRegulation DurbinBinRegulation { get; set; }

        public string? MerchantId { get; set; }

        /// <summary>
        /// Set to a new ProcessorDto by the constructor, so it is not null on a new instance.
        /// </summary>
        public ProcessorDto Processor { get; set; }

        public Guid RequestId { get; set; }

        public string? TransactionDateTime { get; set; }
    }
}
