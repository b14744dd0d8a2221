/*
 * Adds cloud request validation on top of the filters inherited from TriPosService, for the
 * services derived from it.
 */
using TriPos.Api.Common;

namespace TriPos.Api.Services
{
    [ValidateCloudRequests]
    public class TriPosCloudService : TriPosService
    {
        public TriPosCloudService()
        {
        }
    }
}
