/*
 * Builds host data from a delete-payment-account request and, after the base class has run it,
 * turns the outcome into a response only when the host approves. A declined completion and a host
 * error both throw PaymentAccountNotFoundException carrying the account ID, so callers see the
 * same exception for either.
 */
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using TriPos.Shared.Logging;
using TriPos.Shared.Mapper;

namespace TriPos.Hosts.Express.TransactionProcessors
{
    public class DeletePaymentAccountHostTransactionProcessor :
        HostTransactionProcessorBase<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto>
    {
        private readonly ITriPOSMapper triPosMapper;

        public DeletePaymentAccountHostTransactionProcessor(IHost host, DeletePaymentAccountRequestDto request, ITriPOSMapper triPosMapper)
            :
                base(host, request)
        {
            this.triPosMapper = triPosMapper;
        }

        internal override HostData BuildHostDataFromRequest()
        {
            return triPosMapper.Map<DeletePaymentAccountRequestDto, HostData>(Request);
        }

        internal override void UpdateResponse(Events.HostCompletedEventArgs hostCompletedArgs)
        {
            // Non-approved completions throw here; the helper never returns, so the mapping below
            // is reached only on approval.
            if (hostCompletedArgs.TriPosHostResponseCode != TriPosHostResponseCode.Approved)
            {
                ThrowDeletePaymentAccountExceptionBackToApi(hostCompletedArgs.TriPosHostResponseCode.ToString(),
                    hostCompletedArgs.HostResponseMessage);
            }
            Response = triPosMapper.Map<DeletePaymentAccountRequestDto, DeletePaymentAccountResponseDto>(Request)
                .PopulateUsing(hostCompletedArgs);
            Response.Processor.Logs = HostLogs;
        }

        private void ThrowDeletePaymentAccountExceptionBackToApi(string hostResponseCode, string hostResponseMessage)
        {
            // For PaymentAccountId 'A1' the message reads: Payment Account ID 'A1' could not be
            // deleted. [code, 'message'], with the host's code name and message filled in.
            throw new PaymentAccountNotFoundException("Payment Account ID '{0}' could not be deleted. [{1}, '{2}']",
                Request.PaymentAccountId, hostResponseCode, hostResponseMessage);
        }

        internal override void UpdateResponseAfterError(Events.HostErrorEventArgs args)
        {
            ThrowDeletePaymentAccountExceptionBackToApi(args.HostErrorCode.ToString(), args.HostErrorMessage);
        }
    }
}
