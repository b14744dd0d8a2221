/*
 * Joins host and confirmation data for currency conversion, redeclaring the four string conversion
 * members IHostDataDto already declares.
 */
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    public interface IDynamicCurrencyConversionDto : IHostProcessingDto, IHostDataDto, IRequestId, IConfirmAmountDto
    {
        string ForeignTransactionAmount { get; set; }

        string ForeignCurrencyCode { get; set; }
        string ConversionRate { get; set; }
        string DCCRequested { get; set; }
    }
}
