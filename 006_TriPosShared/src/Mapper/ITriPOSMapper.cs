/*
 * Maps a source object to a new destination object, or copies it into an existing destination that
 * it returns.
 */
namespace TriPos.Shared.Mapper
{
    public interface ITriPOSMapper
    {
        TDestination Map<TSource, TDestination>(TSource source);

        TDestination PopulateUsing<TSource, TDestination>(TDestination destination, TSource source);
    }
}
