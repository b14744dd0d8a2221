/*
 * Declares one empty request DTO bound to two test routes: a GET that raises a service exception
 * and a POST that raises an uncaught one. The Restrict attribute hides it from ServiceStack
 * metadata listings.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "exceptionRequest")]
    [TriPosRoute("/v1/test/serviceException", "GET", "serviceExceptionTest", Summary = "Throws a service exception for testing purposes")]
    [TriPosRoute("/v1/test/uncaughtException", "POST", "uncaughtExceptionTest", Summary = "Throws an uncaught exception for testing purposes")]
    [Restrict(VisibilityTo = RequestAttributes.None)]
    public class ExceptionRequest : ApiRequest, IReturn<object>
    {
        public ExceptionRequest()
        {
        }
    }
}
