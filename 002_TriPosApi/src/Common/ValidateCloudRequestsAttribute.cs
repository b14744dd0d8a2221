/*
 * Request filter that refuses its endpoint in cloud mode by throwing MethodNotAllowedException;
 * because Execute is overridden without calling base, the inherited field validation does not run
 * here.
 */
using ServiceStack;
using ServiceStack.Web;

using TriPos.Api.Exceptions;
using TriPos.Shared.Utilities;

namespace TriPos.Api.Common
{
    public class ValidateCloudRequestsAttribute : ValidateRequestsAttribute
    {
        public override void Execute(IRequest request, IResponse response, object requestDto)
        {
            ValidateCloudMode();
        }

        internal static void ValidateCloudMode()
        {
            if (EnvironmentUtility.IsCloud())
            {
                throw new MethodNotAllowedException("The given endpoint is not supported in triPOS Cloud");
            }
        }
    }
}
