/*
 * Lists the value types a VeriFone property can hold: bool, short, long or string.
 */
namespace TriPos.PinPads.VeriFone.Requests.FormAgent
{
    public enum VerifonePropertyType
    {
        Bool,
        Short,
        Long,
        String,
    }
}
