/*
 * Creates a card token through the host, mapping the request plus the card data into HostData.
 * Only an Approved host response becomes a response DTO; a non-approved completion and a host
 * error both throw, so callers see failure as an exception. The exception type depends on the
 * provider value passed in: a value equal to the provider constant gets its own exception class,
 * and any other value gets the general token-create exception.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using TriPos.Shared.Mapper;
using TriPos.Shared.Extensions;
using TriPos.Hosts.Interfaces;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class CreateTokenHostTransactionProcessor : HostTransactionProcessorBase<CreateTokenRequestDto, CreateTokenResponseDto>
    {
        private const int PaymetricTokenProvider = (int)TokenProvider.Paymetric;
        /// <summary>
        /// Format with two placeholders, filled from the host response code and message in
        /// ThrowExceptionBackToApi.
        /// </summary>
        private const string TokenCreateErrorMessage = "Token could not be created. [{0}, '{1}']";

        private readonly ITriPOSMapper mapper;
        private readonly CardData cardData;
        private readonly IHost host;
        private readonly int tokenProviderValue;

        public CreateTokenHostTransactionProcessor(IHost host, CreateTokenRequestDto request,
                                                   CardData cardData, ITriPOSMapper mapper,
                                                   int tokenProvider) : base(host, request)
        {
            // Fails fast in the constructor, before any host call, because both values are
            // dereferenced unconditionally when the HostData and response are built.
            mapper.ThrowIfArgIsNull(nameof(mapper));
            cardData.ThrowIfArgIsNull(nameof(cardData));

            this.mapper = mapper;
            this.cardData = cardData;
            this.host = host;
            tokenProviderValue = tokenProvider;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return mapper.Map<CreateTokenRequestDto, HostData>(Request)
                         .PopulateUsing(cardData);
        }

        internal override void UpdateResponse(HostCompletedEventArgs hostCompletedArgs)
        {

            if (hostCompletedArgs.TriPosHostResponseCode != TriPosHostResponseCode.Approved)
            {
                // Prefers the host message and falls back to the Express message when the host
                // message is null. For example, a declined code with no host message reports the
                // Express message. Because this call always throws, the mapping below runs only
                // for Approved.
                ThrowExceptionBackToApi(hostCompletedArgs.TriPosHostResponseCode.ToString(),
                                        hostCompletedArgs.HostResponseMessage ?? hostCompletedArgs.ExpressResponseMessage);
            }

            Response = mapper.Map<CreateTokenRequestDto, CreateTokenResponseDto>(Request).PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }


        internal override void UpdateResponseAfterError(HostErrorEventArgs args)
        {
            ThrowExceptionBackToApi(args.HostErrorCode.ToString(), args.HostErrorMessage);
        }

        private void ThrowExceptionBackToApi(string hostResponseCode, string hostResponseMessage)
        {
            if (tokenProviderValue == PaymetricTokenProvider)
            {
                throw new PaymetricTokenCreateException(TokenCreateErrorMessage, hostResponseCode, hostResponseMessage);
            }

            throw new TokenCreateException(TokenCreateErrorMessage, hostResponseCode, hostResponseMessage);
        }
    }
}
