/*
 * Resets a Verifone Form Agent pad by handing off to the shared form agent helper's GotoIdleAsync,
 * passing the request id and idle screen settings through unchanged.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads.VeriFone;
using TriPos.Shared.Configuration;

namespace TriPos.PinPads.Commands.Reset
{
    public class VerifoneFormAgentXpiPinPadReset : IPinPadReset
    {
        private readonly VeriFoneFormAgentPinPadCommon formAgentCommon;

        public VerifoneFormAgentXpiPinPadReset(VeriFoneFormAgentPinPadCommon formAgentCommon)
        {
            this.formAgentCommon = formAgentCommon;
        }

        public async Task ResetAsync(Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig = null, bool showIdle = true)
        {
            await formAgentCommon.GotoIdleAsync(requestGuid, idleScreenConfig);
            await Task.FromResult(0);
        }
    }
}
