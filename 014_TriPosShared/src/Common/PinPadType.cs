/*
 * Pin pad device kinds with explicit numbers from 0 to 16, so each value stays fixed if members
 * are reordered. Null is 0 and the default, while Unknown is 14, not 0.
 */
namespace TriPos.Shared.Common
{
    public enum PinPadType
    {
        Null = 0,
        VeriFoneXpi = 1,
        VeriFoneCXpi = 2,
        VeriFoneFormAgent = 3,
        VeriFoneFormAgentXpi = 4,
        Virtual = 5,
        IngenicoRba = 6,
        DebitNull = 7,
        GiftNull = 8,
        FinancialCardReadNull = 9,
        NullPinPadDoesNotSupportSignature = 10,
        NullPinPadReturnsContactlessMsd = 11,
        NullPinPadReturnsEncryptedContactlessMsd = 12,
        ConfigurableNull = 13,
        Unknown = 14,
        ConnectionTestApplicationSimulator = 15,
        IngenicoUpp = 16,
    }
}
