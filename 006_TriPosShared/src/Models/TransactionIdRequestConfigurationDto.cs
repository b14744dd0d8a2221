/*
 * Holds only the market code, used as VoidRequestDto's Configuration.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class TransactionIdRequestConfigurationDto
    {

        public MarketCodeDto MarketCode { get; set; }

    }
}
