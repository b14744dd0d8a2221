/*
 * Two EMV fallback rules. One refuses any enabled fallback on an unattended device; the other
 * changes Unattended fallback to Attended for Discover or JCB cards on the TSYS or RBS processors.
 */
using System;
using TriPos.Hosts.Interfaces;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows.EmvSpecificLogic
{
    public class EmvFallbackLogic
    {
        public void CheckFallbackAllowedBasedOnBrand(string cardLogo, EmvFallbackType emvFallback, bool isUnattended)
        {
            // Any value other than Disabled counts as enabled, and the exception carries
            // TransactionFlowStatus.UnattendedDeviceDoesNotAllowFallback for the caller.
            if (emvFallback != EmvFallbackType.Disabled && isUnattended)
            {
                Log.Error("The device is unattended, unattended devices does not allow fallback. Cancelling transaction.");
                throw new TransactionFlowException("Unattended devices does not allow fallback.", TransactionFlowStatus.UnattendedDeviceDoesNotAllowFallback);
            }
        }

        public EmvFallbackType SetEMVFallbackTypeBasedOnProcessorAndCardType(ProcessorName processor, string cardLogo, EmvFallbackType emvFallback)
        {
            if (processor == ProcessorName.TSYS || processor == ProcessorName.RBS)
            {
                // Enum.TryParse without ignoreCase is case-sensitive, so the logo must match the
                // CardBrandDto member name exactly; a logo that doesn't parse leaves the fallback
                // type unchanged.
                if (Enum.TryParse(cardLogo, out CardBrandDto parsedBrand))
                {
                    if (parsedBrand == CardBrandDto.DISCOVER || parsedBrand == CardBrandDto.JCB)
                    {
                        if (emvFallback == EmvFallbackType.Unattended)
                        {
                            return EmvFallbackType.Attended;
                        }
                    }
                }
            }
            return emvFallback;
        }
    }
}
