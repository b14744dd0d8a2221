/*
 * Lodging data for incremental authorizations, adding nothing to the Lodging base.
 */
using ServiceStack;
using System.Runtime.Serialization;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "lodgingIncrementalAuthorization")]
    public class LodgingIncrementalAuthorization : Lodging
    {
    }
}
