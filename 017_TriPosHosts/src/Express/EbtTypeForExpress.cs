/*
 * Lists the EBT benefit kinds, including an unspecified default.
 */
namespace TriPos.Hosts.Express
{
    public enum EbtTypeForExpress
    {
        NotSpecified,
        FoodStamp,
        CashBenefit
    }
}
