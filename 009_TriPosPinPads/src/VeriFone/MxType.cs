/*
 * Lists the Mx device models that the VeriFone code distinguishes.
 */
namespace TriPos.PinPads.VeriFone
{
    public enum MxType
    {
        Mx850,
        Mx860,
        Mx870,
        Mx880,
        Mx915,
        Mx925,        
    }
}
