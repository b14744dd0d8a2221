/*
 * Host transaction response that exposes a settable ProcessorDto.
 */
namespace TriPos.Shared.Models
{
    public interface IHostTransactionProcessorResponse
    {
        ProcessorDto Processor { get; set; }
    }
}
