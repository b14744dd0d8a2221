/*
 * Full or partial reversal; an unset value reads as Full.
 */
namespace TriPos.Api.ServiceModels
{
    public enum ReversalType
    {
        Full,
        Partial
    }
}
