/*
 * Reports what kinds of card a BIN query identified, as independent flags, together with processor
 * response fields that are set directly rather than inherited.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Shared.Models
{
    public class BinQueryResponseDto : IHostTransactionProcessorResponse
    {
        /// <summary>
        /// Processor is created here because this class does not derive from BaseResponseDto, which
        /// would otherwise provide it.
        /// </summary>
        public BinQueryResponseDto()
        {
            Processor = new ProcessorDto();
        }

        /// <summary>
        /// Each flag defaults to false, and several can be true at once, for example both Debit and
        /// Prepaid.
        /// </summary>
        public bool Check { get; set; }
        public bool Commercial { get; set; }
        public bool Credit { get; set; }
        public bool Debit { get; set; }
        public bool Ebt { get; set; }
        public bool Fleet { get; set; }
        public bool Gift { get; set; }
        public bool HsaFsa { get; set; }
        public bool InternationalBin { get; set; }
        public DurbinBinRegulation DurbinBinRegulation { get; set; }
        public bool PinLessBillPay { get; set; }
        public bool Prepaid { get; set; }
        public bool Wic { get; set; }
        // IHostTransactionProcessor Implementation.
        public string MerchantId { get; set; }
        /// <summary>
        /// RequestId is a Guid here, while some request DTOs carry it as a string.
        /// </summary>
        public ProcessorDto Processor { get; set; }
        public System.Guid RequestId { get; set; }
        public string TransactionDateTime { get; set; }
    }
}
