/*
 * Validates an incoming ServiceStack request against test mode and the master config.
 */
using ServiceStack.Web;
using TriPos.Shared.Configuration;

namespace TriPos.Api.Common
{
    public interface IHeaderValidator
    {
        void ValidateRequest(bool isTestMode, MasterConfig config, IRequest req);
    }
}
