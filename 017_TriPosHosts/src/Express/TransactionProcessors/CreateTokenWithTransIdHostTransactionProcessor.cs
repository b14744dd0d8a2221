/*
 * Turns a token-creation request keyed by a transaction ID into host data, lets the base class run
 * it against the host, and builds the response from the completion event. Any outcome other than
 * an approval, and any host error, ends in an exception rather than a response. The exception type
 * depends on the token provider number given to the constructor.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class CreateTokenWithTransIdHostTransactionProcessor :
        HostTransactionProcessorBase<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;
        /// <summary>
        /// Provider kept as a raw int and compared against the TokenProvider enum only when an
        /// exception is about to be thrown.
        /// </summary>
        private readonly int tokenProviderValue;

        public CreateTokenWithTransIdHostTransactionProcessor(IHost host, CreateTokenWithTransIdRequestDto request,
            ITriPOSMapper triPosMapper, int tokenProvider)
            : base(host, request)
        {
            this.triPosMapper = triPosMapper;
            tokenProviderValue = tokenProvider;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<CreateTokenWithTransIdRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // ThrowExceptionBackToApi always throws, so the mapping below runs only for an
            // approved completion.
            if (hostCompletedArgs.TriPosHostResponseCode != TriPosHostResponseCode.Approved)
            {
                ThrowExceptionBackToApi(hostCompletedArgs.TriPosHostResponseCode.ToString(),
                    hostCompletedArgs.HostResponseMessage);
            }

            // The response starts as a mapping of the request and is then overlaid with the host's
            // completion data.
            Response =
                triPosMapper.Map<CreateTokenWithTransIdRequestDto, CreateTokenResponseDto>(Request)
                    .PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }

        internal override void UpdateResponseAfterError(Events.HostErrorEventArgs args)
        {
            ThrowExceptionBackToApi(args.HostErrorCode.ToString(), args.HostErrorMessage);
        }

        private void ThrowExceptionBackToApi(string hostResponseCode, string hostResponseMessage)
        {
            if (tokenProviderValue == (int)TokenProvider.Paymetric)
            {
                throw new PaymetricTokenCreateException("Token could not be created. [{0}, '{1}']", hostResponseCode,
                    hostResponseMessage);
            }
            throw new TokenCreateException("Token could not be created. [{0}, '{1}']", hostResponseCode,
                hostResponseMessage);
        }
    }
}
