/*
 * Supplies T instances through Create and leaves how they are built to implementers.
 */
namespace TriPos.Shared.Common
{
    public interface IFactory<T>
    {
        T Create();
    }
}
