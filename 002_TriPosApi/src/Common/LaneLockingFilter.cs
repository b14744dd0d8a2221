using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using Welsavo.TriPos.Validation.Contracts.Logic;
using Newtonsoft.Json;
using ServiceStack;
using TriPos.Api.ServiceModels;
using TriPos.Hosts.Common;
using TriPos.Pipeline.Common;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Utilities;
using ErrorResponse = TriPos.Api.Exceptions.ErrorResponse;

namespace TriPos.Api.Common
{
    /// <summary>
    /// Locks a lane while there is a request in process - waits for a status check to release the lock.
    /// Handles remove-card for chip cards.
    /// </summary>
    public class LaneLockingFilter
    {
        /// <summary>
        /// The lane locker acquires the lane in FilterRequest and releases it in FilterResponse or
        /// after card removal; every lock must reach exactly one release.
        /// </summary>
        private readonly ILaneLocker _laneLocker;
        private readonly ILaneContextProvider _laneContextProvider;
        protected readonly ILaneConfigurationSettingsRetriever _laneConfigurationSettingsRetriever;

        public LaneLockingFilter(ILaneLocker laneLocker, ILaneContextProvider laneContextProvider)
        {
            _laneLocker = laneLocker;
            _laneContextProvider = laneContextProvider;

        }

        /// <summary>
        /// Only this constructor requires the settings retriever; with the other one it stays null
        /// and removing lane settings is skipped.
        /// </summary>
        public LaneLockingFilter(ILaneLocker laneLocker, ILaneContextProvider laneContextProvider, ILaneConfigurationSettingsRetriever laneConfigurationSettingsRetriever)
        {
            _laneLocker = laneLocker;
            _laneContextProvider = laneContextProvider;
            _laneConfigurationSettingsRetriever = laneConfigurationSettingsRetriever.ThrowIfNull(nameof(laneConfigurationSettingsRetriever));
        }

        /// <summary>
        /// Runs before the service; any LaneException is logged in cloud mode and then rethrown so
        /// the request still fails.
        /// </summary>
        public void FilterRequest(ServiceStack.Web.IRequest request, ServiceStack.Web.IResponse response, object requestDto)
        {
            try
            {
                // Requests whose URI contains "forward" never lock, and FilterResponse never
                // releases them either, so the two checks must stay matched.
                if (!request.AbsoluteUri.Contains("forward"))
                {
                    LockRequestLane(request, requestDto);
                }
            }
            catch (LaneException e)
            {
                if (EnvironmentUtility.IsCloud())
                {
                    if (requestDto is ILaneLockingRequest laneRequest)
                    {
                        // Throws if RequestId is not a GUID or AccountId is not numeric, which
                        // would replace the original LaneException.
                        var transactionSignature = new TransactionSignature()
                        {
                            RequestId = new Guid(laneRequest.RequestId),
                            AcceptorId = laneRequest.AcceptorId,
                            AccountId = Convert.ToInt32(laneRequest.AccountId),
                            LaneId = laneRequest.LaneId,
                            APIEndpoint = request.RawUrl,
                            StatusCode = HttpStatusCode.InternalServerError
                        };

                        ErrorResponse errorResponse = new ErrorResponse();
                        errorResponse.PopulateWithExceptionDetails(e);

                        RawLoggingObject rawLogObject = new RawLoggingObject
                        {
                            AccountId = transactionSignature.AccountId,
                            AcceptorId = transactionSignature.AcceptorId,
                            RequestId = transactionSignature.RequestId,
                            RawString = JsonConvert.SerializeObject(errorResponse)
                        };

                        Log.LogTransactionExit(transactionSignature, errorResponse);
                        Log.LogRawResponse(rawLogObject);
                    }
                }
                // Rethrow without an argument so the original stack trace is kept.
                throw;
            }
        }

        /// <summary>
        /// Runs after the service. Here requestDto is the response object, while request.Dto is the
        /// original request.
        /// </summary>
        public void FilterResponse(ServiceStack.Web.IRequest request, ServiceStack.Web.IResponse response, object requestDto)
        {

            // A cancel that did not reset the device leaves the lane as it is, because a cancel
            // during a running transaction never took the lock.
            if (requestDto is CancelTransactionResponse cancelResponse && !cancelResponse.ResetRequestedOnDevice)
            {
                return;
            }

            if (request.AbsoluteUri.Contains("forward"))
            {
                return;
            }

            // A 400 error response releases at once with no card-removal wait, because no card was
            // read.
            if (requestDto is ErrorResponse && request.Response.StatusCode == 400)
            {
                if (request.Dto is ILaneLockingRequest laneLockingRequest)
                    ReleaseLane(laneLockingRequest);

                return;
            }
            
            var entryMode = GetTransactionEntryMode(requestDto);

            ReleaseRequestLane(request.Dto, entryMode);
        }

        /// <summary>
        /// Locks the lane for the duration of the request
        /// </summary>
        /// <param name="request">ServiceStack request</param>
        /// <param name="requestDto">Request that inherits ILaneLockingRequest that contains lane information</param>
        private void LockRequestLane(ServiceStack.Web.IRequest request, object requestDto)
        {
            if (requestDto is ILaneLockingRequest laneLockingRequest)
            {
                // A cancel aimed at a running transaction, with a non-null TokenSource, skips
                // locking so it can reach the lane that transaction holds.
                if (requestDto is CancelTransactionRequest)
                {
                    if(requestDto is ILaneIdentifier cancelLaneIdentifier)
                    {
                        try
                        {
                            //if a transaction is running on device don't acquire the lane
                            var laneContext = _laneContextProvider.GetLane(cancelLaneIdentifier).ConfigureAwait(false).GetAwaiter().GetResult();
                            //Don't acquire lane for canceltransaction unless you cancel a transaction.
                            if (laneContext.PinPad.TokenSource != null) 
                            {
                                return;
                            }
                        }
                        //If failed to get lane context, don't block request
                        catch
                        {
                        }
                    }

                }
                LockLane(laneLockingRequest);
            }
        }

        /// <summary>
        /// None of these request types lock the lane for the duration of the request
        /// They lock it either at a status check level, where porcess builder is idle until it gets an answer through a different path, 
        /// or it locks it in the callback, again where the processbuilder is idle.
        /// </summary>
        /// <param name="request">ServiceStack request</param>
        /// <param name="entryMode">Contains information about whether a chip was used</param>
        private void ReleaseRequestLane(object request, string entryMode)
        {
            if (request is ILaneLockingRequest laneLockingRequest)
            {
                if (request is ILaneIdentifier laneIdentifier)
                {
                    try
                    {
                        // Blocks on async calls because ServiceStack filters are synchronous.
                        var laneContext = _laneContextProvider.GetLane(laneIdentifier).ConfigureAwait(false).GetAwaiter().GetResult();
                        var isACardStillInserted = laneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                        if (!laneContext.PinPad.WaitForCardToBeRemoved)
                        {
                            // A chip read, or a card still in the slot, hands the release to the
                            // background task, and this method returns without releasing.
                            if (entryMode == TransactionDataEntryMode.ContactIcc.ToString() || isACardStillInserted)
                            {
                                // Fire and forget: the request completes while the lane stays
                                // locked until the card is pulled. Faults are only logged.
                                WaitForCardToBeRemovedAsync(laneLockingRequest, laneContext).ContinueWith(
                                    t => {
                                        Log.Debug(t.Exception.ToString());
                                    },
                                    TaskContinuationOptions.OnlyOnFaulted);
                                return;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Error(exception);
                        // We don't care if the credit card status goes unhandled not on chip.
                    }
                }

                // Clears this lane's cached settings before the release on the normal path.
                _laneConfigurationSettingsRetriever?.RemoveLaneConfigSettingsFromDictionary(laneLockingRequest);

                //Go ahead and release the lane normally if nothing is wrong
                ReleaseLane(laneLockingRequest);
            }
        }

        /// <summary>
        /// Always releases the lane in finally, even when the wait or the reset throws a
        /// PinPadException. Any other exception also still releases, then faults the task.
        /// </summary>
        private async Task WaitForCardToBeRemovedAsync(ILaneLockingRequest laneLockingRequest, ILaneContext laneContext)
        {
            try
            {
                /* There is no timeout for this operation if there is a response code with a card via chip read, 
                   that transaction took to long to reset the device and this call is the way to tell the device to reset. 
                   Also, other clients, like POS could be waiting for a response. */
                await laneContext.PinPad.WaitForCardToBeRemovedAsync(int.MaxValue, true).ConfigureAwait(false);

                // A quick-chip pre-read still waiting for an amount keeps its data and shows the
                // waiting prompt, instead of resetting the device.
                if (laneContext.QuickChipData != null &&
                    laneContext.QuickChipData.PreRead &&
                    laneContext.QuickChipData.WaitingForAmount)
                {
                    // We do not know what context this prompt was originaly in so not backing up the prompt.
                    var pinPadResourceString = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);
                    await laneContext.PinPad.ShowPinPadMessageAsync(pinPadResourceString.WaitingForAmount);

                    SetQuickChipDataLifetime(laneLockingRequest, laneContext);
                }
                else
                {
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false); //Bring back to idle mode without showing original prompt which is a PIN entry prompt.
                }
            }
            catch (PinPadException pinPadEx)
            {
                Log.Error("Error with PIN pad remove card or reset", pinPadEx);
            }
            finally
            {
                //release the lane 
                this.ReleaseLane(laneLockingRequest);
            }
        }

        private void SetQuickChipDataLifetime(ILaneLockingRequest laneLockingRequest, ILaneContext laneContext)
        {
            // The lifetime is in seconds; for example 30 gives 30000 ms. A null lifetime throws,
            // and that throw is not a PinPadException.
            int quickChipPreReadTimeout = (int)(1000 * laneContext.StoreConfiguration.QuickChipDataLifetime ?? throw new ArgumentNullException(nameof(laneContext.StoreConfiguration.QuickChipDataLifetime)));
            // One-shot timer stored on the lane context, which keeps it referenced so it is not
            // garbage collected before it fires.
            var clearDataTimer = new Timer(async (state) =>
            {
                await TriPos.Api.Utilities.QuickChipPreReadLogic.ClearPersistedQuickChipDataAsync(null, laneContext, laneLockingRequest, true, true);
            });

            // Due once after the timeout; Timeout.Infinite disables repeats.
            clearDataTimer.Change(quickChipPreReadTimeout, Timeout.Infinite);

            laneContext.ClearQuickChipDataTimer = clearDataTimer;
        }

        /// <summary>
        /// Gets the entry mode, if it exists. If not uses the default.
        ///  BaseCardResponse, CreatePaymentAccountCreditResponse, CreatePaymetricTokenResponse, CreateOmniTokenResponse and UpdatePaymentAccountCreditResponse all have "EntryMode" propoerties.
        /// </summary>
        /// <param name="response">Api response object</param>
        /// <returns>Entry mode or empty string if n/a</returns>
        private string GetTransactionEntryMode(object response)
        {
            var baseCardResponse = response as BaseCardResponse;

            if (baseCardResponse != null)
            {
                return baseCardResponse.EntryMode;
            }

            var createpaymentAccountcreditResponse = response as CreatePaymentAccountCreditResponse;
            if (createpaymentAccountcreditResponse != null)
            {
                return createpaymentAccountcreditResponse.EntryMode;
            }

            var createPaymentrTokenResponse = response as CreatePaymetricTokenResponse;
            if (createPaymentrTokenResponse != null)
            {
                return createPaymentrTokenResponse.EntryMode;
            }

            var createOmniTokenResponse = response as CreateOmniTokenResponse;
            if (createOmniTokenResponse != null)
            {
                return createOmniTokenResponse.EntryMode;
            }

            var updatePaymentAccountCreditResponse = response as UpdatePaymentAccountCreditResponse;
            if (updatePaymentAccountCreditResponse != null)
            {
                return updatePaymentAccountCreditResponse.EntryMode;
            }

            return string.Empty;
        }

        private void LockLane(ILaneLockingRequest laneLockingRequest)
        {
            _laneLocker.LockLaneAsync(laneLockingRequest).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private void ReleaseLane(ILaneLockingRequest laneLockingRequest)
        {
            _laneLocker.ReleaseLaneAsync(laneLockingRequest).ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}
