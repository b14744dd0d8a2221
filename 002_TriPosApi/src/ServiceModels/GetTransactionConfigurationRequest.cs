using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get transaction configuration request.
    /// </summary>
    [TriPosRoute("/v1/configuration/transaction", "GET",
    "transactionConfiguration", Summary = "Retrieve transaction settings")]
    [DataContract(Name = "getTransactionConfigurationRequest")]
    public class GetTransactionConfigurationRequest : ApiRequest, IReturn<GetTransactionConfigurationResponse>
    {
    }
}
