/*
 * Store-and-forward contract. It validates a request and classifies it as store or forward through
 * its Action and forwarded id, and may adjust a store response. It then marks a stored message, by
 * its Guid, as processed, stored again or errored.
 */
using ServiceStack.Web;
using System;
using TriPos.Api.ServiceModels;

namespace TriPos.Api.Services
{
    public interface IStoreForwardServiceHandler
    {
        void Validate(IStoreForwardRequest request);

        bool IsForwardTransaction(IStoreForwardRequest request);

        bool IsStoreTransaction(IStoreForwardRequest request);

        void ModifyResponseIfStore(IStoreForwardRequest request, BaseResponse response, IResponse serviceResponse);

        void MarkStoredMessageProcessed(Guid storedRequestId, BaseCardResponse response);

        void MarkStoredMessageBackToStored(Guid storedRequestId);

        void MarkStoredMessageAsError(Guid storedRequestId);
    }
}
