/*
 * Holds six string values with no logic of its own, for callers to fill and read.
 */
namespace TriPos.Pipeline.Processes.Transactions.Fleet
{
    public class Tag9F6EDto
    {
        public string CountryCode { get; set; }
        public string UniqueIdentifier { get; set; }
        public string DeviceType { get; set; }
        public string ProductIdentifier { get; set; }
        public string CardRestrictions { get; set; }
        public string ProductTypeCode { get; set; }
    }
}
