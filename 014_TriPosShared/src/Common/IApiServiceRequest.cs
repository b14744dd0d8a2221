/*
 * Adds an int AccountId and a string AcceptorId to a service request.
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
