/*
 * Rejects any non-null lodging object and reports it under the name Lodging, with a message tying
 * lodging fields to the HotelLodging market code.
 */
using ServiceStack.FluentValidation;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Validators
{
    public class NonHotelLodgingValidator<T> : AbstractValidator<T> where T : Lodging
    {
        public NonHotelLodgingValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(lodging => lodging)
                .Must(lodging => lodging == null)
                .WithName(nameof(Lodging))
                .WithMessage("If the marketCode is not HotelLodging, triPOS rejects a request with lodging parameters");
        }
    }
}
