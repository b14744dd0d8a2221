/*
 * Builds the display component for a PIN pad model on top of an existing transport. Both Ingenico
 * types share IngenicoPinPadDisplay and differ only in the form-entry object wrapped around the
 * transport.
 */
using System;
using TriPos.Shared.Common;
using TriPos.PinPads.Commands;
using TriPos.PinPads.Display;
using TriPos.PinPads.Ingenico.UPPDevice;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.Factories
{
    public class PinPadDisplayFactory
    {
        public IPinPadDisplay Create(PinPadType pinPadType, IPinPadTransport transport)
        {
            // Created on every call but used only by the Form Agent branch.
            var packetValidator = new PacketValidator();
            switch (pinPadType)
            {
                case PinPadType.IngenicoMoby5500UserProgrammed:
                    return new IngenicoPinPadDisplay(new IngenicoFormEntry(transport));
                case PinPadType.VeriFoneXpi:
                    return new VeriFoneCXpiPinPadDisplay(transport);
                case PinPadType.VerifoneXpiFormAgent:
                    return new VerifoneFormAgentXpiPinPadDisplay(transport, packetValidator);
                case PinPadType.VerifoneSapheIpp320:
                    return new VerifoneXpiPinPadDisplay(transport);
                case PinPadType.VerifoneSapheIpp350:
                case PinPadType.Unknown:
                    // Ipp350 and Unknown end in NotImplementedException, as does any value without
                    // a case.
                    throw new NotImplementedException();
                case PinPadType.IngenicoUppApplicationProgrammed:
                    return new IngenicoPinPadDisplay(new IngenicoUppFormEntry(transport));
            }

            throw new NotImplementedException();
        }
    }
}
