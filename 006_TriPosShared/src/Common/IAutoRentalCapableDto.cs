/*
 * Marks a DTO that exposes settable auto rental details.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public interface IAutoRentalCapableDto
    {
        IAutoRentalDto AutoRental { get; set; }
    }
}
