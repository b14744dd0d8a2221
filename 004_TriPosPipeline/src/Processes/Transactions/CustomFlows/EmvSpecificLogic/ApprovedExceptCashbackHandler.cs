/*
 * Recognises and applies the approved-except-cashback outcome. IsApprovedExceptCashback is true
 * when the host response already carries that code, or when the post-host EMV tags hold an
 * authorisation response code whose ASCII text equals the class constant.
 * HandleApprovedExceptCashback then marks the host response offline with the matching codes and
 * message, and sets the transaction's cashback to zero so the saved record no longer carries a
 * cashback amount.
 */
using System;
using TriPos.Hosts.Common;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic
{
    public static class ApprovedExceptCashbackHandler
    {
        private const string ApprovedExceptCashback = "87";

        public static bool IsApprovedExceptCashback(IHostResponse hostResponse, TlvCollection postHostProcessingTags)
        {
            // The host check short-circuits, so a null response falls through to the tag check
            // instead of throwing. A null collection, or one without the tag, also yields false.
            return (hostResponse != null &&
                    hostResponse.TriPosHostResponseCode == TriPosHostResponseCode.ApprovedExceptCashback) ||
                   Tag8AIsApprovedExceptCashback(postHostProcessingTags);
        }

        private static bool Tag8AIsApprovedExceptCashback(TlvCollection postHostProcessingTags)
        {
            if (postHostProcessingTags == null ||
                !postHostProcessingTags.ContainsKey(EmvTag.AuthorisationResponseCode))
            {
                return false;
            }

            // The tag bytes are read as ASCII text and compared with the constant by string
            // Equals, which is exact and case-sensitive, so any other text gives false.
            return postHostProcessingTags[EmvTag.AuthorisationResponseCode].ToAsciiString()
                .Equals(ApprovedExceptCashback);
        }

        /// <summary>
        /// Sets response codes and messages and updates transaction data.
        /// </summary>
        /// <param name="hostResponse">Host response from Express.</param>
        /// <param name="transactionData">Transaction data that will be saved locally.</param>
        public static void HandleApprovedExceptCashback(IHostResponse hostResponse, ITransactionFlowDto transactionData)
        {
            // The response is updated first, so a null transactionData throws only after
            // hostResponse has already been changed.
            SetResponseCodesAndMessages(hostResponse);
            SetCashbackToZero(transactionData);
        }

        private static void SetResponseCodesAndMessages(IHostResponse hostResponse)
        {
            if (hostResponse == null)
            {
                throw new ArgumentNullException(nameof(hostResponse));
            }

            hostResponse.StatusCode = TransactionFlowStatus.Offline;
            hostResponse.TriPosHostResponseCode = TriPosHostResponseCode.ApprovedExceptCashback;

            hostResponse.ExpressResponseCode = 6.ToString();
            hostResponse.ExpressResponseMessage = "Approved Except Cashback";
        }

        private static void SetCashbackToZero(ITransactionFlowDto transactionData)
        {
            if (transactionData == null)
            {
                throw new ArgumentNullException(nameof(transactionData));
            }

            transactionData.CashbackAmount = 0.00M;
        }
    }
}
