/*
 * Simulates a closed-loop gift pad that reports ClosedLoopGift. After the base constructor runs,
 * it loads preset keyed, track and amount values with PaymentType Gift. It then assigns a serial
 * number shared by all instances of this class and mirrors it into the Id of a
 * NullPinPadTransport.
 */
using System;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    public class GiftNullPinPad : BaseNullPinPad
    {
        /// <summary>
        /// This is static, so it is generated once per process and shared by every GiftNullPinPad.
        /// It is distinct from the other pad classes' serials.
        /// </summary>
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.ClosedLoopGift; }
        }
        
        public GiftNullPinPad() : this(PinPadTransportFactory.CreateNullTransport()) {}

        public GiftNullPinPad(IPinPadTransport transport)
            : base(transport)
        {
            ConfigureDefaults();
            SerialNumber = serialNumber;
            // The type check guards the cast, so any other IPinPadTransport is accepted but keeps
            // its own Id.
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport) transport).Id = SerialNumber;
            }
        }

        public void ConfigureDefaults()
        {
            KeyedEncrypted = "CE6F1C9FADE16525EA7FD6786D7829272B49E328DBF82330";
            KeyedExpirationDate = "2512";
            KeyedKsn = "629949010000668013F9";
            KeyedPan = "4895280000000006";
            KeyedPanMasked = "489528******0006";
            KeyedSecurityCode = "123";
            PinBlock = "0123456789ABCDEF";
            PinKsn = "B08B000C000000000000";
            Track1 = "B4895280000000006^GLOBAL PAYMENTS TEST CARD/^2512101";
            Track1Encrypted = "6851E9E227F9F79A48A17D95357C64198E8CC114D20BCB7403DAB355C91F93FFAFA3B34D47CE229CEDD7FA95D34190E2E25D0AD8777EA1F7";
            Track1Ksn = "6299490100002F60125A";
            Track1Masked = "B489528******0006^GLOBAL PAYMENTS TEST CARD/^2512101***********************";
            Track2Encrypted = "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C";
            Track2Ksn = "6299490100002F60125A";
            Track2Masked = "489528******0006=2512101*************";
            NotPresentReason = SecurityCodeNotPresentReason.NotOnCard;
            PaymentType = PaymentType.Gift;
            // Input defaults to Keyed here, where the debit and credit pads default to Read.
            PinPadCardInputType = NullPinPadCardInputType.Keyed;
            PostalCode = "85226";
            // Cashback is requested with an amount of 10 and a tip of 5, the same amounts as the
            // other preset pads.
            WantCashback = true;
            CashbackAmount = 10;
            TipAmount = 5;
            Track2 = "5858836401000004=49121010123456789012";
        }
    }
}
