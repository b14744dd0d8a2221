/*
 * Cashback fields for a DTO. IsCashbackAllowed is get-only, while the requested and actual
 * cashback amounts are set separately.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public interface ICashbackCapableDto
    {
        bool IsCashbackAllowed { get; }
        decimal CashbackAmount { get; set; }
        CashbackOptionsDto CashbackOptions { get; set; }
        decimal RequestedCashbackAmount { get; set; }
    }
}
