/*
 * Overrides only multi-line display for the CXPI variant: the lines and timeout go into a
 * DisplayMessagesCommand, and its request string is written to the transport without reading a
 * reply. All other behaviour is inherited from VerifoneXpiPinPadDisplay.
 */
namespace TriPos.PinPads.Display
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Transport;
    using VeriFone.Requests.CXPI;

    public class VeriFoneCXpiPinPadDisplay : VerifoneXpiPinPadDisplay
    {
        public VeriFoneCXpiPinPadDisplay(IPinPadTransport transport) : base(transport)
        {
        }
        public override async Task DisplayMultiLineTextAsync(List<string> text, int timeout, Guid requestGuid)        
        {
            var displayMessageCommand = new DisplayMessagesCommand(text, timeout);            
            var packet = displayMessageCommand.CreateRequestString();
            
            await Transport.WritePacketAsync(packet).ConfigureAwait(false);
        }
    }
}
