// Stand-in for ServiceStack (Funq container), written from this project's callers; not the real library.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Funq
{
    /// <summary>How long a registered instance lives: None = a new one per resolve, Container = one per container.</summary>
    public enum ReuseScope { Container, None }

    public interface IRegistration
    {
        IRegistration ReusedWithin(ReuseScope scope);
    }

    public class ResolutionException : Exception
    {
        public ResolutionException(Type type) : base("Required dependency of type " + type.FullName + " could not be resolved.") { }
        public ResolutionException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>A small dependency container: factories or instances by service type, singletons by default,
    /// constructor injection (longest resolvable public constructor) and property injection.</summary>
    public class Container
    {
        private sealed class Entry : IRegistration
        {
            public Func<Container, object> Factory;
            public ReuseScope Scope = ReuseScope.Container;
            public object Instance;
            public bool HasInstance;
            public readonly object Gate = new object();

            public IRegistration ReusedWithin(ReuseScope scope) { Scope = scope; return this; }
        }

        private readonly ConcurrentDictionary<Type, Entry> entries = new ConcurrentDictionary<Type, Entry>();

        public Container()
        {
            Register(this);
        }

        // ---- registration ----

        public IRegistration Register<TService>(TService instance)
        {
            var e = new Entry { Instance = instance, HasInstance = true };
            entries[typeof(TService)] = e;
            return e;
        }

        public IRegistration Register<TService>(Func<Container, TService> factory)
        {
            return Register(typeof(TService), c => factory(c));
        }

        public IRegistration Register(Type serviceType, Func<Container, object> factory)
        {
            var e = new Entry { Factory = factory };
            entries[serviceType] = e;
            return e;
        }

        public IRegistration RegisterAutoWired<T>() => RegisterAutoWiredAs(typeof(T), typeof(T));

        public IRegistration RegisterAutoWiredAs<TImpl, TService>() where TImpl : TService
            => RegisterAutoWiredAs(typeof(TImpl), typeof(TService));

        /// <summary>Non-generic form, handy for registering types found by reflection (e.g. validators).</summary>
        public IRegistration RegisterAutoWiredAs(Type implType, Type serviceType)
        {
            if (!serviceType.IsAssignableFrom(implType))
                throw new ArgumentException(implType + " does not implement " + serviceType);
            return Register(serviceType, c => c.CreateInstance(implType));
        }

        // ---- resolution ----

        public T Resolve<T>()
        {
            var value = TryResolve(typeof(T));
            if (value == null) throw new ResolutionException(typeof(T));
            return (T)value;
        }

        /// <summary>Returns the registered instance, or default(T) when nothing is registered for T.</summary>
        public T TryResolve<T>()
        {
            var value = TryResolve(typeof(T));
            return value == null ? default(T) : (T)value;
        }

        public object TryResolve(Type type)
        {
            if (!entries.TryGetValue(type, out var e)) return null;
            if (e.HasInstance) return e.Instance;
            if (e.Scope == ReuseScope.None) return e.Factory(this);
            lock (e.Gate)
            {
                if (!e.HasInstance)
                {
                    e.Instance = e.Factory(this);
                    e.HasInstance = true;
                }
                return e.Instance;
            }
        }

        // ---- auto-wiring ----

        /// <summary>Creates <paramref name="type"/> (need not be registered) using the public constructor with the most
        /// parameters that can all be resolved, then injects registered properties.</summary>
        public object CreateInstance(Type type)
        {
            var ctors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var ctor in ctors)
            {
                var ps = ctor.GetParameters();
                var args = new object[ps.Length];
                var ok = true;
                for (var i = 0; i < ps.Length && ok; i++)
                {
                    args[i] = TryResolve(ps[i].ParameterType);
                    if (args[i] == null)
                    {
                        if (ps[i].IsOptional) args[i] = ps[i].DefaultValue is DBNull ? null : ps[i].DefaultValue;
                        else ok = false;
                    }
                }
                if (!ok) continue;
                object instance;
                try { instance = ctor.Invoke(args); }
                catch (TargetInvocationException ex) { throw new ResolutionException("Constructor of " + type.FullName + " failed: " + ex.InnerException?.Message, ex.InnerException); }
                AutoWire(instance);
                return instance;
            }
            throw new ResolutionException("No public constructor of " + type.FullName + " has only resolvable parameters.");
        }

        /// <summary>Sets public settable properties that are still null and whose type is registered.</summary>
        public void AutoWire(object instance)
        {
            if (instance == null) return;
            foreach (var p in instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanWrite || p.GetSetMethod() == null || p.GetIndexParameters().Length > 0) continue;
                if (p.PropertyType.IsValueType || p.PropertyType == typeof(string)) continue;
                if (!entries.ContainsKey(p.PropertyType)) continue;
                if (p.CanRead && p.GetGetMethod() != null && p.GetValue(instance) != null) continue;
                var value = TryResolve(p.PropertyType);
                if (value != null) p.SetValue(instance, value);
            }
        }
    }
}
