/*
 * Holds the object being built for one element together with its links to the enclosing elements,
 * forming a chain of contexts through the parent field. A child context shares its parent's
 * instance cache and service provider, so named objects and services are visible across the whole
 * chain. The object comes either from the constructor or from first access to Instance, which
 * resolves a type from prefix and name and calls its parameterless constructor. Services and
 * resources are looked up from this context upward, and some are cached per context. Markup
 * extensions can be deferred into the queue of the nearest context whose Begin was called, and End
 * runs them in order.
 */
using Norsavex.ComponentModel;
using Norsavex.Xaml.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Norsavex.Xaml
{
    public sealed class DeserializationContext : ITypeDescriptorContext, IServiceProvider
    {
        /// <summary>
        /// An empty parameter list, so Type.GetConstructor matches only the parameterless
        /// constructor.
        /// </summary>
        private static readonly System.Type[] EmptySignature = new System.Type[0];
        /// <summary>
        /// Shared by all contexts. A missing type is filled in by GetConstructor, which throws
        /// XamlDeserializeException when the type has no parameterless constructor.
        /// </summary>
        private static readonly IDictionary<Type, ConstructorInfo> Constructors =
            new Collections.Generic.SafeCache<System.Type, ConstructorInfo>(GetConstructor);

        private readonly ITypeResolver typeResolver;
        private readonly IInstanceCache instanceCache;
        private readonly DeserializationContext parent;
        private readonly string prefix;
        private readonly string name;

        /// <summary>
        /// Filled on the first GetProperty call and reused afterwards.
        /// </summary>
        private PropertyDescriptorCollection props;
        private System.Type instanceType;
        private object instance;

        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Per-context cache of service lookups. It can also store null, because the binding
        /// provider lookups cache whatever the search returned, even nothing.
        /// </summary>
        private readonly Dictionary<System.Type, object> serviceCache;

        /// <summary>
        /// Builds a child for an object that already exists. The parent's instance cache and
        /// service provider are reused, so names registered through SetName are shared with the
        /// parent.
        /// </summary>
        public DeserializationContext(object instance, DeserializationContext parent) :
            this(parent.instanceCache, instance, parent.serviceProvider)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));
            this.parent = parent;
        }

        public DeserializationContext(IInstanceCache instanceCache, object instance, IServiceProvider serviceProvider) :
            this(instanceCache, serviceProvider)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Builds a child whose object is created lazily from prefix and name the first time
        /// Instance is read.
        /// </summary>
        public DeserializationContext(string prefix, string name, DeserializationContext parent) :
            this(parent.instanceCache, prefix, name, parent.serviceProvider)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));
            this.parent = parent;
        }

        public DeserializationContext(IInstanceCache instanceCache, string prefix, string name, IServiceProvider serviceProvider) :
            this(instanceCache, serviceProvider)
        {
            this.prefix = prefix;
            this.name = name;
        }

        /// <summary>
        /// typeResolver is taken from the service provider once. CreateInstance and ResolveType
        /// depend on it.
        /// </summary>
        private DeserializationContext(IInstanceCache instanceCache, IServiceProvider serviceProvider)
        {
            typeResolver = ServiceProvider.GetService<ITypeResolver>(serviceProvider);
            if (instanceCache == null) throw new ArgumentNullException(nameof(instanceCache));
            this.instanceCache = instanceCache;
            this.serviceProvider = serviceProvider;
            serviceCache = new Dictionary<Type, object>();
        }

        /// <summary>
        /// Returns the object given to the constructor, or on first read creates one through
        /// CreateInstance. Later reads return the same object.
        /// </summary>
        public object Instance
        {
            get
            {
                return instance ?? (instance = CreateInstance());
            }
        }

        /// <summary>
        /// Reading this forces the instance to exist, because the type is taken from the object and
        /// not from prefix and name.
        /// </summary>
        public Type InstanceType
        {
            get
            {
                return instanceType ?? (instanceType = Instance.GetType());
            }
        }

        /// <summary>
        /// Walks from this context up to the root. At each level it asks that context's own
        /// IResourceProvider, found through its cache, its instance or the shared provider. The
        /// first provider that returns the key wins, and null means no level had it.
        /// </summary>
        public Resource GetResource(object key)
        {
            for (var current = this; current != null; current = current.parent)
            {
                var provider = (IResourceProvider)current.GetServiceCore(typeof(IResourceProvider));
                Resource resource;
                if (provider != null && provider.TryGetResource(key, out resource))
                    return resource;
            }
            return null;
        }

        public System.Type ResolveType(string p, string localName)
        {
            return typeResolver.Resolve(p, localName);
        }

        /// <summary>
        /// The property list is taken once from the instance and kept. Names match without regard
        /// to case, so "text" finds a property named Text.
        /// </summary>
        public PropertyDescriptor GetProperty(string propName)
        {
            return (
              props ?? (props = TypeDescriptor.GetProperties(Instance))
            ).Find(propName, ignoreCase: true);
        }

        /// <summary>
        /// The test starts with this context's own instance, not the parent's. It may create
        /// instances on the levels it visits.
        /// </summary>
        public object FindAncestor(Predicate<object> predicate)
        {
            return FindAncestorImpl(this, predicate);
        }

        /// <summary>
        /// Makes this context the collector for delayed markup from itself and from descendants
        /// that have no collector nearer. A second call keeps the existing queue.
        /// </summary>
        internal void Begin()
        {
            if (tasks == null)
            {
                tasks = new Queue<DelayTask>();
            }
        }

        /// <summary>
        /// Runs the queued tasks first in, first out. The count is checked on every pass, so a task
        /// that enqueues more during Exec has those run in the same call. The queue stays in place
        /// afterwards, so this context keeps collecting.
        /// </summary>
        internal void End()
        {
            if (tasks != null)
            {
                while (0 < tasks.Count)
                {
                    var task = tasks.Dequeue();
                    task.Exec();
                }
            }
        }

        /// <summary>
        /// Sets a writable Name property when the instance has one, matched without regard to case,
        /// then registers the object under key in the shared cache. With InstanceCache, a repeated
        /// key replaces the earlier object.
        /// </summary>
        internal void SetName(string key)
        {
            var obj = Instance;
            var pd = TypeDescriptor.GetProperties(obj).Find("Name", ignoreCase: true);
            if (pd != null)
            {
                pd.SetValue(obj, key);
            }

            instanceCache.AddInstance(key, obj);
        }

        internal bool TryGetObject(string key, out object obj)
        {
            return instanceCache.TryGetInstance(key, out obj);
        }

        /// <summary>
        /// The property is later set on this context's instance, but the task is queued at the
        /// nearest context, this one or an ancestor, where Begin was called. If no such context
        /// exists, or property or markup is null, the markup is dropped.
        /// </summary>
        internal void AddDelayedMarkup(PropertyDescriptor property, MarkupExtension markup)
        {
            AddDelayedMarkupImpl(property, markup, target: this, current: this);
        }

        /// <summary>
        /// Resolves the type from this context's prefix and name, for example prefix "" and name
        /// "Button" through the type resolver, then invokes its parameterless constructor with no
        /// arguments.
        /// </summary>
        private object CreateInstance()
        {
            var type = typeResolver.Resolve(this.prefix, this.name);
            var ctor = Constructors[type];
            return ctor.Invoke(null);
        }

        /// <summary>
        /// A provider attached to the instance itself takes priority and is checked on every call,
        /// uncached. Otherwise the result is cached. The search starts at the parent, or at this
        /// context when it is the root, so a context does not answer for itself before its
        /// ancestors. Null is cached too.
        /// </summary>
        private IBindingContextProvider GetBindingContextProviderService()
        {
            var bindable = Instance as IAttachableObject;
            if (bindable != null)
            {
                var provider = BindingContext.GetProvider(bindable);
                if (provider != null)
                {
                    return provider;
                }
            }

            var serviceType = typeof(IBindingContextProvider);
            object service;
            if (serviceCache.TryGetValue(serviceType, out service))
            {
                return (IBindingContextProvider)service;
            }
            else
            {
                service = GetServiceImpl((parent ?? this), serviceType, false);
                CacheService(serviceType, service);
                return (IBindingContextProvider)service;
            }
        }

        /// <summary>
        /// Same lookup as the binding provider, without the attached-provider check. The search
        /// starts at the parent when there is one, and the result is cached even when null.
        /// </summary>
        private IEventBindingContextProvider GetEventBindingContextProviderService()
        {
            var serviceType = typeof(IEventBindingContextProvider);
            object service;
            if (serviceCache.TryGetValue(serviceType, out service))
            {
                return (IEventBindingContextProvider)service;
            }
            else
            {
                service = GetServiceImpl((parent ?? this), serviceType, false);
                CacheService(serviceType, service);
                return (IEventBindingContextProvider)service;
            }
        }

        /// <summary>
        /// Looks only at this level. It tries the local cache, then the instance when it is itself
        /// an IServiceProvider, then the shared provider. Because the shared provider is passed
        /// down the chain, walking up through parents asks it again at every level.
        /// </summary>
        private object GetServiceCore(Type serviceType)
        {
            object obj;
            if (serviceCache.TryGetValue(serviceType, out obj))
            {
                return obj;
            }

            var provider = Instance as IServiceProvider;
            if (provider != null)
            {
                obj = provider.GetService(serviceType);
                if (obj != null)
                {
                    return obj;
                }
            }
            if (serviceProvider != null)
            {
                return serviceProvider.GetService(serviceType);
            }
            return null;
        }

        /// <summary>
        /// Dictionary.Add throws when the type is already cached, so every caller checks the cache
        /// before storing.
        /// </summary>
        private void CacheService(System.Type serviceType, object service)
        {
            serviceCache.Add(serviceType, service);
        }

        System.ComponentModel.IContainer ITypeDescriptorContext.Container
        {
            get { return Instance as System.ComponentModel.IContainer; }
        }

        object ITypeDescriptorContext.Instance
        {
            get { return Instance; }
        }

        void ITypeDescriptorContext.OnComponentChanged()
        {
        }

        /// <summary>
        /// Always answers false and never raises a change notification.
        /// </summary>
        bool ITypeDescriptorContext.OnComponentChanging()
        {
            return false;
        }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            get { return null; }
        }

        /// <summary>
        /// The two binding provider types use their own cached, parent-first lookups. All other
        /// types are searched from this context upward, and a hit found in an ancestor is cached
        /// here.
        /// </summary>
        object IServiceProvider.GetService(System.Type serviceType)
        {
            if (serviceType == typeof(IBindingContextProvider))
            {
                return GetBindingContextProviderService();
            }
            if (serviceType == typeof(IEventBindingContextProvider))
            {
                return GetEventBindingContextProviderService();
            }

            return GetServiceImpl(this, serviceType, true);
        }

        private static object FindAncestorImpl(DeserializationContext context, Predicate<object> predicate)
        {
            while (context != null)
            {
                var instance = context.Instance;
                if (predicate(instance))
                    return instance;
                context = context.parent;
            }
            return null;
        }

        /// <summary>
        /// A deferred markup extension holds the property to set, the context whose instance
        /// receives the value, and the markup that produces it.
        /// </summary>
        struct DelayTask
        {
            private readonly PropertyDescriptor property;
            private readonly DeserializationContext context;
            private readonly MarkupExtension markup;

            public DelayTask(PropertyDescriptor property, DeserializationContext context, MarkupExtension markup)
            {
                this.property = property;
                this.markup = markup;
                this.context = context;
            }

            /// <summary>
            /// The value is set only when the markup reports that it can provide one and
            /// ProvideValue returns true. Otherwise the task does nothing.
            /// </summary>
            public void Exec()
            {
                object value;
                if (markup.CanProvideValue(property, context))
                {
                    var result = markup.ProvideValue(property, context, out value);
                    if (result && property != null)
                    {
                        property.SetValue(context.Instance, value);
                    }
                }
            }
        }

        private Queue<DelayTask> tasks;

        /// <summary>
        /// target stays fixed while current climbs to the first context that has a queue, so the
        /// value still lands on the context that asked for it.
        /// </summary>
        private static void AddDelayedMarkupImpl(PropertyDescriptor property, MarkupExtension markup, DeserializationContext target, DeserializationContext current)
        {
            if (property == null || markup == null)
                return;

            while (!(current == null || current.tasks != null))
            {
                current = current.parent;
            }

            if (current != null && current.tasks != null)
            {
                current.tasks.Enqueue(new DelayTask(property, target, markup));
            }
        }

        /// <summary>
        /// The first non-null result found from context upward is returned. It is cached into
        /// context only when shouldCache is set and the hit came from an ancestor. A hit at context
        /// itself is already reachable through its own lookup.
        /// </summary>
        private static object GetServiceImpl(DeserializationContext context, Type serviceType, bool shouldCache)
        {
            for (var current = context; current != null; current = current.parent)
            {
                var result = current.GetServiceCore(serviceType);
                if (result != null)
                {
                    if (shouldCache && !Object.Equals(current, context))
                    {
                        context.CacheService(serviceType, result);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The message includes the type's full name so the failing element's type can be
        /// identified.
        /// </summary>
        private static ConstructorInfo GetConstructor(Type type)
        {
            var ctor = type.GetConstructor(EmptySignature);
            if (ctor == null)
                throw new XamlDeserializeException("Type {0} doesn't have default constructor.".Fmt(type.FullName));
            return ctor;
        }
    }
}
