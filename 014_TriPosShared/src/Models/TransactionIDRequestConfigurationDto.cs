/*
 * Configuration that carries only a market code, for requests keyed by transaction id.
 */
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class TransactionIdRequestConfigurationDto
    {
        public MarketCodeDto MarketCode { get; set; }
    }
}
