/*
 * Optional per-request settings. The nullable flags let a caller leave partial approval and
 * duplicate checking unspecified instead of false.
 */
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class RequestConfigurationDto
    {
        public bool? AllowPartialApprovals { get; set; }

        public MarketCodeDto MarketCode { get; set; }

        public bool? CheckForDuplicateTransactions { get; set; }
    }
}
