using AutoMapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    /// <summary>
    /// Maps the Healthcare section of any request that has one onto the transaction data's
    /// HealthcareDto; a request without healthcare data keeps the destination value.
    /// </summary>
    public class OptionsHealthcareResolver : IValueResolver<object, object, HealthcareDto>
    {
        public HealthcareDto Resolve(object source, object destination, HealthcareDto destMember, ResolutionContext context)
        {
            var healthcare = source?.GetType().GetProperty("Healthcare")?.GetValue(source);
            return healthcare == null
                ? destMember
                : (HealthcareDto)context.Mapper.Map(healthcare, destMember ?? new HealthcareDto(), healthcare.GetType(), typeof(HealthcareDto));
        }
    }
}
