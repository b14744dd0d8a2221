/*
 * Makes the XPI subdevice factory hand out the CXPI encrypted card data extractor, built from the
 * factory's transport and request Guid; everything else comes from the base factory.
 */
using System;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Common;
using TriPos.PinPads.Transport;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    public class CXpiSubdeviceFactory : XpiSubdeviceFactory
    {
        public CXpiSubdeviceFactory(PaymentDevice parentDevice, IPinPadTransport transport, IPacketValidator packetValidator, IPinPadReset reset, Guid requestGuid)
            : base(parentDevice, transport, packetValidator, reset, requestGuid)
        {
        }

        public override IEncryptedCardDataExtractor CreateEncryptedCardDataExtractor()
        {
            return new CXpiEncryptedCardDataExtractor(transport, requestGuid);
        }
    }
}
