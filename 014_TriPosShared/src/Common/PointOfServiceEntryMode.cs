/*
 * Entry-mode codes written as decimal numbers; leading zeros such as 05 don't make them octal.
 * SwipedMicr and ContactlessChipCard both equal 7, so the value alone can't tell them apart.
 */
namespace TriPos.Shared.Common
{
    public enum PointOfServiceEntryMode
    {
        Unknown = 00,
        ManualEntry = 01,
        MagneticStripe = 02,
        BarCode = 03,
        Ocr = 04,
        ChipCard = 05,
        SwipedMicr = 07, ContactlessChipCard = 07,
        FallbackChipVoiceAuthorization = 79,
        FallbackChipMagneticStripe = 80,
        Rfid = 85,
        MagneticStripeIntact = 90,
        ContactlessMagneticStripe = 91,
        Biometrics = 94,
        ChipCardCvvUnreliable = 95,
    }
}
