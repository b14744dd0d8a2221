/*
 * Small contracts that request and response models implement, so shared service code can reach one
 * member without knowing the concrete model. That member may be cashback or tip options, a lane
 * id, processor details, healthcare data or token fields. Two contracts declare a method rather
 * than properties.
 */
using ServiceStack.Web;
using System;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    public interface IHasCashbackOptions
    {
        CashbackOptions CashbackOptions { get; set; }
    }

    public interface IHasConfigurationRequest
    {
        void SetConfigurationIfNull();
    }

    public interface IHasOfflineResponse
    {
        bool IsOffline { get; set; }
    }

    public interface IHasProcessorResponse
    {
        Processor Processor { get; set; }
    }

    public interface IHasTipOptions
    {
        TipOptions TipOptions { get; set; }
    }

    public interface IHealthcareRequest
    {
        Healthcare Healthcare { get; set; }
    }

    /// <summary>
    /// Adds a lane lock and a ServiceStack IRequest to the members inherited from ILaneIdentifier
    /// and IRequestId.
    /// </summary>
    public interface ILaneLockingRequest : ILaneIdentifier, IRequestId
    {
        ILaneLock LaneLock { get; set; }
        IRequest Request { get; set; }
    }

    public interface ILaneRequest
    {
        int LaneId { get; set; }
    }

    public interface ILodgingRequest
    {
        void SetLodgingDefaults();
    }

    public interface IPaymentAccountRequest
    {
        string PaymentAccountId { get; set; }
        /// <summary>
        /// Has the same name and type as ITokenTransactionRequest.TransactionAmount, so a model
        /// implementing both interfaces satisfies each with one property.
        /// </summary>
        decimal TransactionAmount { get; set; }
    }

    public interface IStoreForwardRequest
    {
        string Action { get; set; }
        Guid RequestIdToForward { get; set; }
    }

    public interface ITokenTransactionRequest
    {
        CardBrand CardLogo { get; set; }
        string ExpirationMonth { get; set; }
        string ExpirationYear { get; set; }
        string TokenId { get; set; }
        TransactionTokenType TokenProvider { get; set; }
        decimal TransactionAmount { get; set; }
        string VaultId { get; set; }
    }
}
