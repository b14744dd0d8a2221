/*
 * Sends a transaction to the payment host and turns the host's event-driven reply into a
 * HostResponse stored on the pipeline data. ExecuteAsync only contacts the host when no response
 * exists yet, when dynamic currency conversion is enabled for the lane, or when the existing
 * response's message names the DCC-initiate status. It then subscribes to the host's completed and
 * error events, marks the lane as waiting for approval and awaits DoHostProcessingAsync. The
 * handlers store the event args in a shared reset event and collect log lines. After the host call
 * returns, the reset event's completed flag decides whether a mapped response or a failed-request
 * response is built.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TriPos.Hosts;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class HostProcessingOperation : Operation<IHostProcessingDto>
    {
        private readonly IHostFactory _hostFactory;
        /// <summary>
        /// Assigned in ExecuteAsync before DoHostProcessingAsync runs; DoHostProcessingAsync relies
        /// on it being set already.
        /// </summary>
        private IHost _host;
        private bool _disposed;
        /// <summary>
        /// Shared between the event handlers, which call Set with their args, and
        /// DoHostProcessingAsync, which reads IsCompleted and HostEventArgs after the host call.
        /// </summary>
        private readonly HostResetEvent _hostEventReceived = new HostResetEvent();
        /// <summary>
        /// Holds the string form of each completed or error event. It is attached to the response
        /// only on the completed path.
        /// </summary>
        private readonly List<string> _hostLogs = new List<string>();

        /// <summary>
        /// Written to the DTO's cashback amount when the host approves everything except the
        /// cashback.
        /// </summary>
        private static readonly decimal DefaultCashbackAmount = 0.00m;

        public HostProcessingOperation(IHostFactory hostFactory)
        {
            _hostFactory = hostFactory;
        }

        public override async Task ExecuteAsync(IHostProcessingDto data)
        {
            // The message comparison lowercases both sides, so it ignores case. If none of the
            // three conditions holds, the existing response is kept and the host is not called.
            if (data.HostResponse == null || (data.Lane?.Config?.Transaction?.IsDynamicCurrencyConversionEnabled ?? false) ||
                (!string.IsNullOrEmpty(data.HostResponse?.ExpressResponseMessage) && data.HostResponse.ExpressResponseMessage.ToLower() == TransactionFlowStatus.DynamicCurrencyConversionInitiateTransaction.ToString().ToLower()) )
            {
                _host = _hostFactory.GetHost(data.RequestId);
                _host.HostCompleted += HandleHostCompleted;
                _host.HostError += HandleHostError;

                // EnhancedLaneStatus chooses between the two waiting-for-approval statuses.
                data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus
                    ? LaneStatus.WaitingForApproval
                    : LaneStatus.WaitingForApprovalNoCheckHealth;

                data.HostResponse = await DoHostProcessingAsync(data).ConfigureAwait(false);

                // The handlers stay attached only while DoHostProcessingAsync runs; if it throws,
                // these detach lines are skipped.
                _host.HostCompleted -= HandleHostCompleted;
                _host.HostError -= HandleHostError;
            }
        }

        protected internal virtual async Task<IHostResponse> DoHostProcessingAsync(IHostProcessingDto data)
        {
            Log.Debug(LogMessages.OnlineProcessing, data);
            // The gift program fields are copied onto the host data after the helper builds it
            // from the DTO.
            var hostData = HostDataHelpers.BuildHostData(data);
            hostData.GiftProgramType = data.GiftProgramType;
            hostData.GiftCardProgram = data.GiftCardProgram;

            Log.Debug(LogMessages.CallHost, data);

            // Shows the localized processing prompt, in the PIN pad's culture, before the host is
            // called.
            await PinPadHelper.ShowPinPadMessageAsync(new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).Processing, data.Lane).ConfigureAwait(false);

            // Passes the PIN pad's entry capabilities to the host, in this order: contactless
            // chip, contact chip, contactless MSD, swiped and keyed.
            var pinpadCapability = new PinPadCapability(
                data.Lane.PinPad.CanDoContactlessIccCardEntry,
                data.Lane.PinPad.CanDoContactIccCardEntry,
                data.Lane.PinPad.CanDoContactlessMsdCardEntry,
                data.Lane.PinPad.CanDoSwipedCardEntry,
                data.Lane.PinPad.CanDoKeyedCardEntry);

            // The reset event is read right after this await with no further waiting, so only an
            // event set by then affects the result.
            await _host.ProcessTransactionAsync(hostData, pinpadCapability).ConfigureAwait(false);

            HostResponse response;

            // When completed, the stored args are cast to HostCompletedEventArgs and mapped.
            // Otherwise the response is marked as a failed host request and carries no host logs.
            if (_hostEventReceived.IsCompleted)
            {
                response = HandleHostCompletedEvent((HostCompletedEventArgs)_hostEventReceived.HostEventArgs, data);
                response.LogMessages = _hostLogs;
            }
            else
            {
                response = new HostResponse { HostRequestFailed = true, StatusCode = TransactionFlowStatus.HostRequestFailed };
            }
            // The raw request is attached on both paths.
            response.HostRawRequest = hostData.RawRequest;

            return response;
        }

        private void HandleHostCompleted(object sender, HostCompletedEventArgs args)
        {
            // Records the event, logs the host message and signals the reset event with these
            // args.
            _hostLogs.Add(args.ToString());
            Log.Debug("Processor Completed. Processor Response Message: " + args.HostResponseMessage);
            _hostEventReceived.Set(args);
        }

        private void HandleHostError(object sender, HostErrorEventArgs args)
        {
            // Records the error event, logs its message and code, and signals the reset event.
            // DoHostProcessingAsync then follows IsCompleted to pick its path.
            _hostLogs.Add(args.ToString());
            Log.Error("Processor Error Message: " + args.HostErrorMessage);
            Log.Error("Processor Error Code: " + args.HostErrorCode.ToString());
            _hostEventReceived.Set(args);
        }

        /// <summary>
        /// Copies the host's reply fields into a HostResponse, then derives the approval, processor
        /// name, token fields and status code. It also resets the DTO's cashback amount when the
        /// cashback alone was declined.
        /// </summary>
        internal HostResponse HandleHostCompletedEvent(HostCompletedEventArgs hostCompletedEventArgs, IHostProcessingDto data)
        {
            var response = new HostResponse
            {
                HostApprovalNumber = hostCompletedEventArgs.ApprovalNumber,
                HostApprovedAmount = hostCompletedEventArgs.HostApprovedAmount,
                HostCardLogo = hostCompletedEventArgs.CardLogo,
                HostCardNumberMasked = hostCompletedEventArgs.HostCardNumberMasked,
                EmvTags = hostCompletedEventArgs.HostEmvTags,
                HostPaymentAccountId = hostCompletedEventArgs.PaymentAccountId,
                HostPaymentAccountReferenceNumber = hostCompletedEventArgs.PaymentAccountReferenceNumber,
                HostPaymentBrand = hostCompletedEventArgs.HostPaymentBrand,
                HostRawResponse = hostCompletedEventArgs.HostRawResponse,
                TriPosHostResponseCode = hostCompletedEventArgs.TriPosHostResponseCode,
                ExpressResponseCode = hostCompletedEventArgs.ExpressResponseCode,
                ExpressResponseMessage = hostCompletedEventArgs.ExpressResponseMessage,
                HostResponseCode = hostCompletedEventArgs.HostResponseCode,
                HostResponseMessage = hostCompletedEventArgs.HostResponseMessage,
                HostTransactionDateTime = hostCompletedEventArgs.HostTransactionDateTime,
                HostTransactionId = hostCompletedEventArgs.TransactionId,
                NetworkTransactionId = hostCompletedEventArgs.NetworkTransactionId,
                HostReferenceNumber = hostCompletedEventArgs.ReferenceNumber,
                HostRequestWasApproved = HostResponseWasApproved(hostCompletedEventArgs.TriPosHostResponseCode),
                TransactionUpdateRequired = hostCompletedEventArgs.TransactionUpdateRequired,
                ProcessorName = GetProcessorName(hostCompletedEventArgs.HostRawResponse),
                NetworkLabel = hostCompletedEventArgs.NetworkLabel,
                BalanceAmount = hostCompletedEventArgs.HostBalanceAmount,
                BalanceCurrencyCode = hostCompletedEventArgs.HostBalanceCurrencyCode,
                GiftPointsBalance = hostCompletedEventArgs.GiftPointsBalance,
                GiftRewardLevel = hostCompletedEventArgs.GiftRewardLevel,
                ForeignTransactionAmount = hostCompletedEventArgs.ForeignTransactionAmount,
                ForeignCurrencyCode = hostCompletedEventArgs.ForeignCurrencyCode,
                ConversionRate = hostCompletedEventArgs.ConversionRate,
                DCCRequested = hostCompletedEventArgs.DCCRequested
            };

            // IsApproved mirrors HostRequestWasApproved, which is what the status branches below
            // test.
            response.IsApproved = response.HostRequestWasApproved;

            // The token fields are filled only when the host returned them; otherwise they keep
            // their defaults.
            if (hostCompletedEventArgs.Token?.TokenID != null)
            {
                response.TokenId = hostCompletedEventArgs.Token.TokenID;
            }
            if (hostCompletedEventArgs.Token?.TokenProvider != null)
            {
                response.TokenProvider = hostCompletedEventArgs.Token.TokenProvider.ToString();
            }

            // If the cashback was declined the request was still approved, but we want to set back the cashback amount to 0
            // So we still perform ProcessApprovedRequest
            if (ApprovedExceptCashback(response))
            {
                // This is checked first because ApprovedExceptCashback also counts as approved and
                // would otherwise end as Successful. For example, that code gives IsApproved true,
                // PartialTransactionSuccess and a cashback of 0.00.
                response.StatusCode = TransactionFlowStatus.PartialTransactionSuccess;
                data.CashbackAmount = DefaultCashbackAmount;
            }
            else if (response.IsApproved)
            {
                response.StatusCode = TransactionFlowStatus.Successful;
            }
            else if (!response.IsApproved && response.TriPosHostResponseCode == TriPosHostResponseCode.Error)
            {
                // A non-approved Error code maps to SystemFailure; any other non-approved code
                // falls through to Declined.
                response.StatusCode = TransactionFlowStatus.SystemFailure;
            }
            else
            {
                response.StatusCode = TransactionFlowStatus.Declined;
            }

            return response;
        }

        private ProcessorName GetProcessorName(string hostRawResponse)
        {
            // For each host there has to be a nested element named ProcessorName in RawResponse i.e. "<ProcessorName>DIGITALRIVER</ProcessorName>"
            Regex regex = new Regex("<ProcessorName>(.*?)</ProcessorName>");
            // Group 1 holds the text between the first pair of tags. Regex.Match throws
            // ArgumentNullException on a null raw response.
            var processor = regex.Match(hostRawResponse).Groups[1].ToString();
            // Any name that is not in ProcessorNameList maps to NotSupported.
            return HostProcessorNames.ProcessorNameList.TryGetValue(processor, out var processorName) ? processorName : ProcessorName.NotSupported;
        }

        internal bool ApprovedExceptCashback(HostResponse hostResponse)
        {
            return hostResponse.TriPosHostResponseCode == TriPosHostResponseCode.ApprovedExceptCashback;
        }

        protected bool HostResponseWasApproved(TriPosHostResponseCode triPosHostResponseCode)
        {
            // Three codes count as approved, including ApprovedExceptCashback.
            return triPosHostResponseCode == TriPosHostResponseCode.Approved ||
                   triPosHostResponseCode == TriPosHostResponseCode.ApprovedWithAdjustments || 
                   triPosHostResponseCode == TriPosHostResponseCode.ApprovedExceptCashback;
        }

        public virtual void Dispose(bool disposing)
        {
            // The body runs once and only on explicit disposal; a call with disposing false
            // returns immediately.
            if (_disposed || !disposing) return;

            if (_hostEventReceived != null)
            {
                // The reset event is closed and then disposed before the host factory is disposed.
                _hostEventReceived.Close();
                _hostEventReceived?.Dispose();
            }

            ((IDisposable)_hostFactory)?.Dispose();

            // Setting this flag makes later calls return early.
            _disposed = true;
        }

        ~HostProcessingOperation()
        {
            // Passes false, so the finalizer releases nothing.
            Dispose(false);
        }
    }
}
