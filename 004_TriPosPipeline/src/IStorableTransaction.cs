using TriPos.Pipeline.Pipelines.Dto;

namespace TriPos.Pipeline
{
    /// <summary>
    /// A transaction whose data the store-and-forward service checks before it is stored.
    /// </summary>
    public interface IStorableTransaction : IStoreAndForwardDto
    {
    }
}
