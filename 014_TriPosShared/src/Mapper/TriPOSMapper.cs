using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AutoMapper;

namespace TriPos.Shared.Mapper
{
    /// <seealso cref="TriPos.Shared.Mapper.ITriPOSMapper" />
    public class TriPOSMapper : ITriPOSMapper
    {
        /// <summary>
        /// Maps the specified source.
        /// This is syntactic sugar for Mapper.Map&lt;&gt;()
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDestination">The type of the destination.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>``1.</returns>
        public TDestination Map<TSource, TDestination>(TSource source)
        {
            return MapStatic<TSource, TDestination>(source);
        }

        /// <summary>
        /// Populates the specified destination using the specified source.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDestination">The type of the destination.</typeparam>
        /// <param name="destination">The destination.</param>
        /// <param name="source">The source.</param>
        /// <returns>``1.</returns>
        public TDestination PopulateUsing<TSource, TDestination>(TDestination destination, TSource source)
        {
            return destination.PopulateUsing<TSource, TDestination>(source);
        }

        /// <summary>
        /// Registers the maps.
        /// </summary>
        public static void RegisterMaps()
        {
            // The query is lazy, so the assemblies are scanned only when the loop below runs.
            var mappingConfigurations = ReflectAndRetrieveIMappingConfigurationTypes();
            // Mapper.Initialize replaces the static configuration, so calling this again drops
            // earlier maps.
            AutoMapper.Mapper.Initialize(cfg =>
            {
                foreach (var mappingConfiguration in mappingConfigurations)
                {
                    // This must be added here as adding it into mapper.initialize.
                    // MapperConfiguration-Base has IOC'd itself upon creation.
                    cfg.AddProfile(Activator.CreateInstance(mappingConfiguration, cfg) as Profile);
                }
            });
        }

        /// <summary>
        /// Reflects and retrieves I mapping configuration types.
        /// </summary>
        /// <returns>IEnumerable&lt;Type&gt;.</returns>
        private static IEnumerable<Type> ReflectAndRetrieveIMappingConfigurationTypes()
        {
            // Only assemblies already loaded whose full name contains "tripos", in any case, are
            // scanned; an assembly not yet loaded contributes no profiles.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().ToString().ToLowerInvariant().Contains("tripos"))
                .SelectMany(x => x.GetTypes())
                .Where(typeof(MapConfigurationBase).IsAssignableFrom)
                .Where(type => !type.IsAbstract)
                .Where(type => type.IsClass);
        }

        /// <summary>
        /// Maps the specified source.
        /// </summary>
        /// <typeparam name="TSource">The type of the source.</typeparam>
        /// <typeparam name="TDestination">The type of the destination.</typeparam>
        /// <param name="source">The source.</param>
        /// <returns>``1.</returns>
        public static TDestination MapStatic<TSource, TDestination>(TSource source)
        {
            // Uses the static mapper, so RegisterMaps must have run first.
            return AutoMapper.Mapper.Map<TSource, TDestination>(source); 
        }
    }
}
