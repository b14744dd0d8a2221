/*
 * Marks DTOs that carry auto-rental details through a settable AutoRental property.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public interface IAutoRentalCapableDto
    {
        IAutoRentalDto AutoRental { get; set; }
    }
}
