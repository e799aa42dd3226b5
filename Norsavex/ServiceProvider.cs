/*
 * Keeps services in a type-keyed registry. The static ServiceProvider wraps one shared
 * ServiceProviderImpl, which stores one instance per exact service type and, when a lookup misses,
 * asks an optional inner IServiceProvider, so providers can be chained. QueryService and the
 * GetService extension let callers ask any object or provider for a service and get a typed
 * result.
 */
using System;
using System.Collections.Generic;

namespace Norsavex
{
    public static class ServiceProvider
    {
        /// <summary>
        /// Built with no inner provider, so a miss here returns null instead of being passed on.
        /// </summary>
        private static readonly ServiceProviderImpl Instance = new ServiceProviderImpl();

        public static TService GetService<TService>() where TService : class
        {
            return (TService)Instance.GetService(typeof(TService));
        }

        public static void RegisterService<TService>(TService service) where TService : class
        {
            // The key is TService, not the runtime type of service. Registering the same TService
            // again replaces the earlier instance.
            Instance.AddService(service, typeof(TService));
        }
        
        public static TService QueryService<TService>(object obj) where TService : class
        {
            if (obj == null) { return null; }
            TService result = null;
            var inner = obj as IServiceProvider;
            if (inner != null)
            {
                result = GetService<TService>(inner);
            }
            // Falls back to the object itself when it offers no provider or its provider returns
            // null.
            return result ?? (obj as TService);
        }

        public static TService GetService<TService>(this IServiceProvider serviceProvider)
            where TService : class
        {
            if (serviceProvider == null) { throw new ArgumentNullException("serviceProvider"); }
            // The cast throws InvalidCastException if the provider returns an object of another
            // type; a null result passes through.
            return (TService)serviceProvider.GetService(typeof(TService));
        }
    }
    
    public struct ServiceDescriptor
    {
        private readonly Type type;
        private readonly object service;

        public ServiceDescriptor(Type type, object service)
        {
            this.type = type;
            this.service = service;
        }

        public Type Type { get { return type; } }
        public object Service { get { return service; } }
    }

    public sealed class ServiceProviderImpl : IServiceProvider
    {
        private readonly IDictionary<Type, object> services;
        private readonly IServiceProvider inner;

        public ServiceProviderImpl()
        {
            this.services = new Dictionary<Type, object>();
        }

        public ServiceProviderImpl(params ServiceDescriptor[] services)
            : this(null, services)
        { }

        public ServiceProviderImpl(IServiceProvider inner, params ServiceDescriptor[] services)
            : this()
        {
            this.inner = inner;
            if (services != null && services.Length > 0)
            {
                foreach (var item in services)
                {
                    // Each descriptor goes through AddService, so a descriptor with a null type or
                    // a mismatched instance makes the constructor throw.
                    this.AddService(item.Service, item.Type);
                }
            }
        }

        /// <summary>
        /// Lists only the locally stored services, not those of the inner provider.
        /// </summary>
        public IEnumerable<object> Services { get { return this.services.Values; } }

        public void AddService(object service, Type serviceType)
        {
            if (service == null) { throw new ArgumentNullException("service"); }
            if (serviceType == null) { throw new ArgumentNullException("serviceType"); }
            if (!serviceType.IsInstanceOfType(service)) { throw new ArgumentException(); }
            this.services[serviceType] = service;
        }

        public void RemoveService(object service, Type serviceType)
        {
            if (service == null) { throw new ArgumentNullException("service"); }
            if (serviceType == null) { throw new ArgumentNullException("serviceType"); }
            if (!serviceType.IsInstanceOfType(service)) { throw new ArgumentException(); }

            // Removes the entry only when it holds an instance equal to this one. If the local
            // entry holds a different instance, or only the inner provider's instance matches,
            // nothing changes.
            if (object.Equals(service, GetService(serviceType)))
            {
                this.services.Remove(serviceType);
            }
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null) { throw new ArgumentNullException("serviceType"); }
            object service;
            // The exact type is the key, so a service registered under a derived type is not found
            // when asking for its base type.
            if (this.services.TryGetValue(serviceType, out service))
            {
                return service;
            }
            else
            {
                return this.inner == null ? null : this.inner.GetService(serviceType);
            }
        }
    }
}
