/*
 * Presets the Null driver's fake pad with one fixed test card and fixed entry answers, and gives
 * it a serial number shared by every instance in the process. The constructor applies the defaults
 * and then sets the serial number. When the transport is a NullPinPadTransport, the constructor
 * also gives it the same id, so the pad and its transport carry one identity.
 */
using System;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;

namespace TriPos.PinPads.Test
{
    /// <summary>
    /// Fake pin pad of the Null driver: a credit card swiped in the clear, with canned keyed, PIN,
    /// postal code, cashback and tip test data.
    /// </summary>
    public class NullPinPad : BaseNullPinPad
    {
        /// <summary>
        /// Static, so every instance of this class in the process reports the same serial number.
        /// </summary>
        private static readonly string serialNumber = Guid.NewGuid().ToString();

        public override PinPadType Type
        {
            get { return PinPadType.Null; }
        }

        /// <summary>
        /// When no transport is given, the factory's null transport is used, so the pad needs no
        /// device or connection settings.
        /// </summary>
        public NullPinPad() : this(PinPadTransportFactory.CreateNullTransport()) {}

        public NullPinPad(IPinPadTransport transport)
            : base(transport)
        {
            ConfigureDefaults();
            SerialNumber = serialNumber;
            // Any other transport type keeps its own id.
            if (transport is NullPinPadTransport)
            {
                ((NullPinPadTransport)transport).Id = SerialNumber;
            }
        }

        /// <summary>
        /// Public so that a test can restore the canned data after changing it. It resets only the
        /// fields it names, so Track3, the chip EncryptedData pair, Track2EquivalentData, InputText
        /// and Barcode keep their current values.
        /// </summary>
        public void ConfigureDefaults()
        {
            PaymentType = PaymentType.Credit;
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
            Track2 = "4895280000000006=2512101";
            Track2Encrypted = "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C";
            Track2Ksn = "6299490100002F60125A";
            Track2Masked = "489528******0006=2512101*************";
            // Card entry answers with the clear Track1 and Track2 values unless the request asks
            // for another input type.
            PinPadCardInputType = NullPinPadCardInputType.Swiped;
            PostalCode = "85226";
            SecurityCode = "123";
            WantCashback = true;
            CashbackAmount = 10;
            TipAmount = 5;
            NotPresentReason = SecurityCodeNotPresentReason.NotOnCard;
        }
    }
}
