/*
 * Amount-based signature prompt data: a transaction amount and a threshold amount, both writable
 * decimals.
 */
namespace TriPos.Pipeline.Pipelines.Signature
{
    public interface IHasAmountSignaturePrompt
    {
        decimal TransactionAmount { get; set; }
        decimal ThresholdAmount { get; set; }
    }
}
