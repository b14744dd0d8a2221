using System;
using System.Security;
using System.Security.Authentication;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using Xunit;

namespace TriPos.Tests.Api
{
    public class HeaderAndExceptionHandlerTests
    {
        [Theory]
        [InlineData(null, false, "Header missing: tp-authorization.")]
        [InlineData("Credential=dev-key", false, "authorization missing part: Version.")]
        [InlineData("Version=1.0", false, "authorization missing part: Credential.")]
        [InlineData("Version=2.0, Credential=dev-key", false, "Unknown authorization version")]
        [InlineData("Version=1.0, Credential=dev-key", true, "this connection is not secure")]
        public void Header_validator_rejects_bad_authorization_headers(string authorization, bool sendsAccountOverPlainHttp, string message)
        {
            var request = new FakeRequest();
            if (authorization != null)
            {
                request.Headers["tp-authorization"] = authorization;
            }
            if (sendsAccountOverPlainHttp)
            {
                request.Headers["tp-express-account-id"] = "1000";
            }

            var exception = Assert.Throws<SecurityException>(() => new HeaderValidator().ValidateRequest(true, null, request));

            Assert.Equal(message, exception.Message);
        }

        [Theory]
        [InlineData(typeof(LaneIdNotFoundException), 404)]
        [InlineData(typeof(ArgumentException), 400)]
        [InlineData(typeof(InvalidCredentialException), 401)]
        [InlineData(typeof(InvalidOperationException), 500)]
        public void Service_exceptions_answer_with_their_status_and_the_error(Type exceptionType, int statusCode)
        {
            var request = new FakeRequest();
            var exception = (Exception)Activator.CreateInstance(exceptionType, "went wrong");

            var response = ServiceExceptionHandlerInvoker.CreateWithDefaultServiceExceptionHandlers().InvokeHandler(request, null, exception);

            var error = Assert.IsType<ErrorResponse>(response);
            Assert.Equal(statusCode, request.Response.StatusCode);
            Assert.Equal("went wrong", error.ExceptionMessage);
        }
    }
}
