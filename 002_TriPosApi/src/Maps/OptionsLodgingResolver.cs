using AutoMapper;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    /// <summary>
    /// Maps the Lodging section of any request that has one onto the transaction data's LodgingDto;
    /// a request without lodging keeps the destination value.
    /// </summary>
    public class OptionsLodgingResolver : IValueResolver<object, object, LodgingDto>
    {
        public LodgingDto Resolve(object source, object destination, LodgingDto destMember, ResolutionContext context)
        {
            var lodging = source?.GetType().GetProperty("Lodging")?.GetValue(source);
            return lodging == null
                ? destMember
                : (LodgingDto)context.Mapper.Map(lodging, destMember ?? new LodgingDto(), lodging.GetType(), typeof(LodgingDto));
        }
    }
}
