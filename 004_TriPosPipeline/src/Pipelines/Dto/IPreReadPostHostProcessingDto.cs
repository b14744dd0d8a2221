/*
 * Adds signature data and the signature prompt option to host processing data for pre-read
 * transactions.
 */
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
	public interface IPreReadPostHostProcessingDto : IHostProcessingDto, IHostDataDto, IRequestId
    {
		SignatureData SignatureData { get; set; }
		TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }
	}
}
