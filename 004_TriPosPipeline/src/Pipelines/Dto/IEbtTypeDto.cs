/*
 * Adds the pin pad interactive-mode flag to payment type selection data for EBT type choice.
 */
using TriPos.Pipeline.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IEbtTypeDto : IGetPaymentTypeDto
    {
        bool IsPinPadInteractiveMode { get; set; }
    }
}
