/*
 * Checks that HeaderValidator.ValidateRequest throws a SecurityException with an exact message for
 * a missing or malformed tp-authorization header, and for an account id header on a connection
 * that is not secure.
 */
using System;
using System.Security;
using TriPos.Api.Common;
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
            // A null row leaves the header out instead of setting it empty.
            if (authorization != null)
            {
                request.Headers["tp-authorization"] = authorization;
            }
            // The fake's IsSecureConnection is false, so adding this header hits the not-secure
            // message in the last row.
            if (sendsAccountOverPlainHttp)
            {
                request.Headers["tp-express-account-id"] = "1000";
            }

            var exception = Assert.Throws<SecurityException>(() => new HeaderValidator().ValidateRequest(true, null, request));

            Assert.Equal(message, exception.Message);
        }
    }
}
