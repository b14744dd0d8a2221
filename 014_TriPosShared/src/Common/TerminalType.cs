/*
 * Terminal kinds numbered 0 to 6 explicitly; Unknown is 0 and the default.
 */
namespace TriPos.Shared.Common
{
    public enum TerminalType
    {
        Unknown = 0,
        PointOfSale = 1,
        ECommerce = 2,
        Moto = 3,
        FuelPump = 4,
        Atm = 5,
        Voice = 6,
    }
}
