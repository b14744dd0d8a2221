/*
 * Service request carrying a numeric account id and an acceptor id.
 */
using TriPos.Shared.Requests;

namespace TriPos.Shared.Common
{
    public interface IApiServiceRequest : IServiceRequest
    {
        int AccountId { get; set; }
        string AcceptorId { get; set; }
    }
}
