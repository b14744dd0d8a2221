/*
 * A request that also creates the response object its reply is parsed into.
 */
namespace TriPos.PinPads.Common
{
    public interface IRequestHasResponse<T> : IRequest
    {
        T CreateTypeResponse();
        IResponse CreateResponse();
    }
}
