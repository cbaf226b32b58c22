// Stand-in for the studio framework's service registry (Scaffold.Services and ServiceRef<T>), written from this project's callers.
using System;
using System.Collections.Generic;

namespace Scaffold
{
    /// <summary>
    /// Registry of the running services, keyed by the type they were registered as. A lookup answers with the
    /// service registered under exactly that type, else with the first registered service that is one; a
    /// destroyed engine object counts as absent.
    /// </summary>
    public static class Services
    {
        static readonly Dictionary<Type, object> s_Services = new Dictionary<Type, object>();
        static readonly HashSet<Type> s_ReportedMissing = new HashSet<Type>();

        public static void Register<T>(T service) where T : class
        {
            if (service == null)
            {
                return;
            }

            if (s_Services.TryGetValue(typeof(T), out var current) && !ReferenceEquals(current, service) && IsAlive(current))
            {
                Log.Warning($"Service {typeof(T).Name} registered again; the newer one replaces the older one.");
            }

            s_Services[typeof(T)] = service;
            s_ReportedMissing.Remove(typeof(T));
        }

        public static void Unregister<T>(T service) where T : class
        {
            // Only the registered instance can remove itself, so a late Unregister of a replaced service is harmless.
            if (s_Services.TryGetValue(typeof(T), out var current) && ReferenceEquals(current, service))
            {
                s_Services.Remove(typeof(T));
            }
        }

        /// <summary>Gets a service that is expected to exist; a missing one is reported (once per type) and gives null.</summary>
        public static T Get<T>() where T : class => Get<T>(true);

        public static T Get<T>(bool required) where T : class
        {
            var service = Find(typeof(T)) as T;
            if (service == null && required && s_ReportedMissing.Add(typeof(T)))
            {
                Log.Error($"Service not registered: {typeof(T).Name}");
            }

            return service;
        }

        static object Find(Type type)
        {
            if (s_Services.TryGetValue(type, out var service) && IsAlive(service))
            {
                return service;
            }

            foreach (var candidate in s_Services.Values)
            {
                if (type.IsInstanceOfType(candidate) && IsAlive(candidate))
                {
                    return candidate;
                }
            }

            return null;
        }

        static bool IsAlive(object service) => !(service is UnityEngine.Object obj) || obj != null;
    }

    /// <summary>
    /// A handle to a service: every read of <see cref="Ref"/> resolves what is registered now, so a default (never
    /// assigned) handle works and follows services that come and go.
    /// </summary>
    public struct ServiceRef<T> where T : class
    {
        public T Ref => Services.Get<T>(false);

        public bool HasRef => Ref != null;

        public static implicit operator T(ServiceRef<T> serviceRef) => serviceRef.Ref;
    }
}
