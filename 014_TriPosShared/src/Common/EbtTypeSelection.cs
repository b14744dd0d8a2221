/*
 * Has two values: FoodStamp is 0 and is the default, and CashBenefit is 1.
 */
namespace TriPos.Shared.Common
{
    public enum EbtTypeSelection
    {
        FoodStamp,
        CashBenefit
    }
}
