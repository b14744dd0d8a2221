/*
 * Builds the EMV configuration component for a PIN pad model on top of an existing transport.
 * Ingenico types take only the transport. Each Verifone type also gets a new
 * VerifoneXpiPinPadDisplay on the same transport, plus the packet validator and request handler
 * built here.
 */
using System;
using TriPos.Shared.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Display;
using TriPos.PinPads.Transport;
using TriPos.PinPads.Common;
using TriPos.PinPads.Ingenico.UPPDevice;

namespace TriPos.PinPads.Factories
{
    public class PinPadEmvConfigFactory
    {
        public IPinPadEmvConfig Create(PinPadType pinPadType, IPinPadTransport transport)
        {
            // Built on every call, even in the Ingenico branches that ignore them. The request
            // handler wraps the same transport that the config object receives.
            var packetValidator = new PacketValidator();
            var requestHandler = new RequestHandler(transport);
            switch (pinPadType)
            {
                case PinPadType.IngenicoMoby5500UserProgrammed:
                    return new IngenicoPinPadEmvConfig(transport);
                case PinPadType.VeriFoneXpi:
                    return new VerifoneCXpiPinPadEmvConfig(transport, new VerifoneXpiPinPadDisplay(transport), packetValidator, requestHandler);
                case PinPadType.VerifoneXpiFormAgent:
                    return new VeriFoneFormAgentXpiPinPadEmvConfig(transport, new VerifoneXpiPinPadDisplay(transport), packetValidator, requestHandler);
                case PinPadType.VerifoneSapheIpp320:
                    return new VerifoneXpiPinPadEmvConfig(transport, new VerifoneXpiPinPadDisplay(transport), packetValidator, requestHandler);
                case PinPadType.VerifoneSapheIpp350:
                case PinPadType.Unknown:
                    // Ipp350, Unknown and any value without a case throw NotImplementedException,
                    // so callers must check the type first.
                    throw new NotImplementedException();
                case PinPadType.IngenicoUppApplicationProgrammed:
                    return new IngenicoUppPinPadEmvConfig(transport);
            }

            throw new NotImplementedException();
        }
    }
}
