/*
 * Helpers that resolve services when the type is known only at runtime. TryResolve finds the Funq
 * container's parameterless generic TryResolve by reflection, closes it over the given type, and
 * casts the result. Failures are logged and reported as false. TryGetInstance does the same
 * through IServiceProvider.GetService without reflection.
 */
using Funq;
using System;
using System.Linq;
using System.Reflection;
using TriPos.Shared.Logging;


namespace TriPos.Api.Extensions
{
    public static class ExtensionFunq
    {
        public static bool TryResolve<TResultingInterface>(
            this Container container,
            Type type,
            out TResultingInterface resultingInstance)
        {
            resultingInstance = default(TResultingInterface);
            try
            {
                // Picks the public instance TryResolve that has one generic argument and no
                // parameters. If none is found, the method returns false.
                var tryResolve = typeof(Container).GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(method =>
                    method.Name == "TryResolve" &&
                    method.GetGenericArguments().Length == 1 &&
                    method.GetParameters().Length == 0);

                if (tryResolve == null)
                {
                    return false;
                }

                var concreteTryResolve = tryResolve.MakeGenericMethod(type);
                // A result that does not cast to TResultingInterface throws, and the catch below
                // logs it and returns false.
                resultingInstance = (TResultingInterface)concreteTryResolve.Invoke(container, null);

                return resultingInstance != null;
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Could not resolve type:{0}", type.ToString()), ex);
                return false;
            }
        }

        /// <summary>
        /// A null service gives false. A non-null instance of the wrong type throws
        /// InvalidCastException here, because nothing catches it.
        /// </summary>
        public static bool TryGetInstance<TService>(
            this IServiceProvider provider,
            Type serviceType,
            out TService service)
        {
            service = default(TService);
            var instance = provider.GetService(serviceType);
            if (instance == null)
            {
                return false;
            }

            service = (TService)instance;
            return true;
        }
    }
}
