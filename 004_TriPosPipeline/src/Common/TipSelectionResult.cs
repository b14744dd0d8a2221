namespace TriPos.Pipeline.Common
{
    public class TipSelectionResult
    {
        public decimal Amount { get; set; }
        public bool NoneSelected { get; set; }
        public bool OtherSelected { get; set; }
    }
}
