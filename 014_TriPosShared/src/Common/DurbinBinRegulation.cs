/*
 * Has seven explicit values, 0 to 6. Values 4 to 6 repeat states 1 to 3 with a Preferred suffix.
 */
namespace TriPos.Shared.Common
{
    public enum DurbinBinRegulation
    {
        Unknown = 0,
        NotRegulated = 1,
        Regulated = 2,
        RegulatedWithFraudAdj = 3,
        NotRegulatedPreferred = 4,
        RegulatedPreferred = 5,
        RegulatedWithFraudAdjPreferred = 6,
    }
}
