/*
 * Provides the shared check for amount-confirmation operations on whether the lane's PIN pad can
 * be asked to confirm an amount. PinPadCanDoConfirmations returns true only when the pad is
 * connected, is in interactive mode and supports total confirmation.
 */
namespace TriPos.Pipeline.Pipelines.Operations
{
    using System;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.Shared.Logging;

    public abstract class ConfirmAmountOperation<T> : Operation<T> where T : class
    {
        private const string TransactionDataDoesNotExist = "Expected transaction data to exist on card sale process";

        /// <summary>
        /// Throws NullReferenceException with a message when data is null. Each missing condition
        /// is logged only while the lane status is PinPad, but the returned value does not depend
        /// on lane status.
        /// </summary>
        protected bool PinPadCanDoConfirmations(IConfirmAmountDto data)
        {
            if (data == null)
            {
                throw new NullReferenceException(TransactionDataDoesNotExist);
            }

            if (data.Lane.LaneStatus == LaneStatus.PinPad)
            {
                if (data.Lane.PinPad.IsConnected == false)
                {
                    Log.Debug("PIN pad is not connected.", data);
                }

                if (data.IsPinPadInteractiveMode == false)
                {
                    Log.Debug("PIN pad in not in interactive mode.", data);    
                }

                if (data.Lane.PinPad.CanDoTotalConfirmation == false)
                {
                    Log.Debug("PIN pad cannot do total confirmations.", data);              
                }
            }

            return data.Lane.PinPad.IsConnected && data.IsPinPadInteractiveMode
                && data.Lane.PinPad.CanDoTotalConfirmation;
        }
    }
}
