/*
 * Ingenico UPP form entry that hands each non-form-entry response to the shared EMV tag handler,
 * passing true as its flag.
 */
using System.Threading.Tasks;
using TriPos.PinPads.Commands;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Ingenico.UPPDevice
{
    public class IngenicoUppFormEntry : IngenicoFormEntry
    {
        public IngenicoUppFormEntry(IPinPadTransport transport)
            : base(transport)
        {
        }

        protected override async Task CheckNonFormEntryCommandResponse(byte[] response)
        {
            await GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(response, true);
        }
    }
}
