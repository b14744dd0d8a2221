/*
 * Routes the untyped CreateResponse to CreateTypeResponse, so subclasses implement only the typed
 * one.
 */
namespace TriPos.PinPads.Common
{
    public abstract class RequestHasResponseBase<T> : RequestBase, IRequestHasResponse<T> where T : class, IResponse
    {
        public IResponse CreateResponse()
        {
            return CreateTypeResponse();
        }

        public abstract T CreateTypeResponse();
    }
}
