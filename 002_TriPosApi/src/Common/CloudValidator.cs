using ServiceStack.IO;
using ServiceStack.Web;
using System.Runtime.Caching;
using System.Security;
using TriPos.Api.Exceptions;
using TriPos.Shared.Configuration;
using TriPos.Shared.Security;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Common
{
    public class CloudValidator : IHeaderValidator
    {
        /// <summary>
        /// Accepts every request without checks.
        /// </summary>
        public void ValidateRequest(bool isTestMode, MasterConfig config, IRequest req)
        {
            //Not used, the Cloud does not need this validation. It uses Oauth.
            return;
        }
    }
}
