using AutoMapper;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Models;

namespace TriPos.Api.Maps
{
    /// <summary>
    /// Maps the lodging section of an incremental authorization onto the request DTO's LodgingDto;
    /// no lodging section gives null.
    /// </summary>
    public class LodgingIncrementalAuthorizationResolver : IValueResolver<IncrementalAuthorizationRequest, IncrementalAuthorizationRequestDto, LodgingDto>
    {
        public LodgingDto Resolve(IncrementalAuthorizationRequest source, IncrementalAuthorizationRequestDto destination, LodgingDto destMember, ResolutionContext context)
        {
            return source.Lodging == null ? null : context.Mapper.Map(source.Lodging, destMember ?? new LodgingDto());
        }
    }
}
