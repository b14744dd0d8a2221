using AutoMapper;

namespace TriPos.Shared.Mapper
{
    /// <summary>
    /// These extensions map into an existing object instead of creating a new one.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// If we don't want to reassign a reference, we need to use the Map overload that takes an existing destination object:
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDestination">The type of the destination.</typeparam>
        /// <param name="destination">The destination.</param>
        /// <param name="source">The source.</param>
        /// <returns>``1.</returns>
        public static TDestination PopulateUsing<TSource, TDestination>(this TDestination destination, TSource source)
        {
            // AutoMapper overwrites the mapped members on destination and returns that same
            // object.
            return AutoMapper.Mapper.Map<TSource, TDestination>(source, destination);
        }
    }
}
