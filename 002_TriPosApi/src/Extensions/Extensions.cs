/*
 * Extracts the request id as a Guid from the request DTO. It requires the DTO to implement
 * IRequestId and to carry non-blank id text, and it throws NullReferenceException otherwise.
 */
using ServiceStack.Web;
using System;
using TriPos.Shared.Requests;

namespace TriPos.Api.Extensions
{
    public static class Extensions
    {
        public static Guid GetRequestId(this IRequest webRequest)
        {
            var baseRequest = GetRequestDtoFromIRequest(webRequest);

            return GetRequestIdFromRequestDto(baseRequest);
        }

        private static IRequestId GetRequestDtoFromIRequest(IRequest webRequest)
        {
            // A DTO that is null or does not implement IRequestId fails the as cast and is
            // rejected.
            var requestDto = webRequest.Dto as IRequestId;
            if (requestDto == null)
            {
                throw new NullReferenceException("requestDto");
            }

            return requestDto;
        }

        private static Guid GetRequestIdFromRequestDto(IRequestId requestDto)
        {
            var requestId = requestDto.RequestId;
            if (string.IsNullOrWhiteSpace(requestId))
            {
                throw new NullReferenceException("requestId");
            }

            // Text that is not in a Guid format makes the Guid constructor throw FormatException.
            return new Guid(requestId);
        }
    }
}
