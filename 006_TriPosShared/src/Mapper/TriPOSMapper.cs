/*
 * Builds one process-wide AutoMapper mapper from every concrete MapConfigurationBase subclass
 * found in the loaded assemblies, and sends every mapping call through it. RegisterMaps must run
 * before any Map, MapStatic or PopulateUsing call, because each of them reads the static mapper
 * field. Each profile registers its maps from its own constructor through RegisterDestinationMaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AutoMapper;

namespace TriPos.Shared.Mapper
{
    public abstract class MapConfigurationBase : Profile
    {
        protected readonly AutoMapper.Configuration.IConfiguration configuration;

        protected MapConfigurationBase(AutoMapper.Configuration.IConfiguration configuration)
        {
            this.configuration = configuration;
            // This runs before the derived constructor body, so an override can rely only on the
            // stored configuration and on field initializers.
            RegisterDestinationMaps();
        }

        public abstract void RegisterDestinationMaps();

        /// <summary>
        /// Maps written as Mapper.CreateMap register on this profile.
        /// </summary>
        protected IProfileExpression Mapper => this;
    }

    public class TriPOSMapper : ITriPOSMapper
    {
        /// <summary>
        /// Shared by every TriPOSMapper instance and by Extensions. It stays null until
        /// RegisterMaps runs, and each later call replaces it.
        /// </summary>
        internal static IMapper mapper;

        public TDestination Map<TSource, TDestination>(TSource source)
        {
            return MapStatic<TSource, TDestination>(source);
        }
        
        public TDestination PopulateUsing<TSource, TDestination>(TDestination destination, TSource source)
        {
            return destination.PopulateUsing(source);
        }

        public static void RegisterMaps()
        {
            var mappingConfigurations = ReflectAndRetrieveIMappingConfigurationTypes();

            mapper = new MapperConfiguration(cfg =>
            {
                foreach (var mapTypeToSetUp in mappingConfigurations)
                {
                    // The configuration expression is the only constructor argument, so each
                    // profile class needs a public constructor that accepts it, or CreateInstance
                    // throws.
                    cfg.AddProfile(Activator.CreateInstance(mapTypeToSetUp, cfg) as Profile);
                }
            }).CreateMapper();
        }

        private static IEnumerable<Type> ReflectAndRetrieveIMappingConfigurationTypes()
        {
            // Only assemblies already loaded at this moment whose full name contains "tripos", in
            // any letter case, are scanned.
            return (from assembly in AppDomain.CurrentDomain.GetAssemblies()
                    where assembly.GetName().ToString().ToLowerInvariant().Contains("tripos")
                    from type in assembly.GetTypes()
                    where typeof(MapConfigurationBase).IsAssignableFrom(type)
                    where !type.IsAbstract
                    where type.IsClass
                    select type);
        }

        public static TDestination MapStatic<TSource, TDestination>(TSource source)
        {
            return mapper.Map<TSource,TDestination>(source);
        }

        /// <summary>
        /// The runtime type of the passed object is used as the source type.
        /// </summary>
        public static TDestination Map<TDestination>(object destination)
        {
            return mapper.Map<TDestination>(destination);
        }
    }

    public static class Extensions
    {
        public static TDestination PopulateUsing<TSource, TDestination>(this TDestination destination, TSource source)
        {
            return TriPOSMapper.mapper.Map(source, destination);
        }
    }
}
