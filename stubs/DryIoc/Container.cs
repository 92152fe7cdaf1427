// Stand-in for the DryIoc library (not served by any registry): a small dependency-injection container
// written from this project's composing roots: registrations with singleton or transient reuse and service
// keys, Made.Of factories and keyed parameters, instances, resolving the single default registration or all
// registrations of a service (keyed ones included), the constructor with resolvable arguments, and property
// and field injection.
using System.Reflection;

namespace DryIoc
{
    public class Container
    {
        private readonly Rules _rules;
        private readonly Dictionary<Type, List<Registration>> _registrations = new();
        private readonly object _sync = new();

        /// <summary>The registrations being made on this thread, to tell a recursive dependency.</summary>
        [ThreadStatic]
        private static HashSet<Registration> _inProgress;

        public Container(Rules rules)
        {
            _rules = rules;
        }

        public void Register<TService, TImplementation>(IReuse reuse = null, Made made = null, object serviceKey = null)
            where TImplementation : TService
        {
            Add(typeof(TService), new Registration(typeof(TImplementation), reuse, made, serviceKey));
        }

        public void Register<TService, TMadeResult>(Made.TypedMade<TMadeResult> made, IReuse reuse = null, object serviceKey = null)
            where TMadeResult : TService
        {
            Add(typeof(TService), new Registration(typeof(TMadeResult), reuse, made, serviceKey));
        }

        public void Register<TServiceAndImplementation>(IReuse reuse = null)
        {
            Add(typeof(TServiceAndImplementation), new Registration(typeof(TServiceAndImplementation), reuse, null, null));
        }

        /// <summary>The given object is the default registration of TService.</summary>
        public void RegisterInstance<TService>(TService instance)
        {
            Add(typeof(TService), new Registration(instance!.GetType(), Reuse.Singleton, null, null) { Instance = instance });
        }

        /// <summary>The single default (unkeyed) registration of T; none or several throw.</summary>
        public T Resolve<T>(IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            // This stub ignores the ifUnresolved argument, so a service with no default
            // registration throws even with IfUnresolved.ReturnDefault, which in DryIoc gives
            // default(T) instead.
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type serviceType)
        {
            return Get(Find(serviceType, null));
        }

        /// <summary>
        /// Every registration of T, unkeyed and keyed, in the order they were registered; each item is
        /// resolved as the sequence is enumerated. No registration gives an empty sequence.
        /// </summary>
        public IEnumerable<T> ResolveMany<T>()
        {
            List<Registration> registrations;
            lock (_sync)
            {
                registrations = _registrations.TryGetValue(typeof(T), out var list) ? list.ToList() : new List<Registration>();
            }
            foreach (var registration in registrations)
            {
                yield return (T)Get(registration);
            }
        }

        /// <summary>
        /// Fills the members the rules select whose types have a single default registration; a member
        /// whose type has none or several is left as it is.
        /// </summary>
        public void InjectPropertiesAndFields(object instance)
        {
            var selector = _rules.PropertiesAndFields ?? PropertiesAndFields.Auto;
            foreach (var member in selector(instance.GetType()))
            {
                switch (member)
                {
                    case PropertyInfo property when HasSingleDefault(property.PropertyType):
                        property.SetValue(instance, Resolve(property.PropertyType));
                        break;
                    case FieldInfo field when HasSingleDefault(field.FieldType):
                        field.SetValue(instance, Resolve(field.FieldType));
                        break;
                }
            }
        }

        private void Add(Type serviceType, Registration registration)
        {
            lock (_sync)
            {
                if (!_registrations.TryGetValue(serviceType, out var list))
                {
                    _registrations[serviceType] = list = new List<Registration>();
                }
                if (registration.ServiceKey != null && list.Any(r => Equals(r.ServiceKey, registration.ServiceKey)))
                {
                    throw new InvalidOperationException($"Unable to register a second {serviceType} with the key {registration.ServiceKey}.");
                }
                list.Add(registration);
            }
        }

        private bool HasDefault(Type serviceType)
        {
            lock (_sync)
            {
                return _registrations.TryGetValue(serviceType, out var list) && list.Any(r => r.ServiceKey == null);
            }
        }

        private bool HasSingleDefault(Type serviceType)
        {
            lock (_sync)
            {
                return _registrations.TryGetValue(serviceType, out var list) && list.Count(r => r.ServiceKey == null) == 1;
            }
        }

        private bool HasKeyed(Type serviceType, object serviceKey)
        {
            lock (_sync)
            {
                return _registrations.TryGetValue(serviceType, out var list) && list.Any(r => Equals(r.ServiceKey, serviceKey));
            }
        }

        private Registration Find(Type serviceType, object serviceKey)
        {
            List<Registration> matches;
            lock (_sync)
            {
                matches = _registrations.TryGetValue(serviceType, out var list)
                    ? list.Where(r => Equals(r.ServiceKey, serviceKey)).ToList()
                    : new List<Registration>();
            }
            if (matches.Count == 0)
            {
                throw new InvalidOperationException(serviceKey == null
                    ? $"Unable to resolve {serviceType}: it has no default registration."
                    : $"Unable to resolve {serviceType} with the key {serviceKey}: it is not registered.");
            }
            if (matches.Count > 1)
            {
                throw new InvalidOperationException($"Expecting a single default registration of {serviceType} but found {matches.Count}.");
            }
            return matches[0];
        }

        private object Get(Registration registration)
        {
            if (registration.Instance != null)
            {
                return registration.Instance;
            }
            if (registration.Reuse != Reuse.Singleton)
            {
                return Create(registration);
            }
            lock (registration)
            {
                return registration.Instance ??= Create(registration);
            }
        }

        private object Create(Registration registration)
        {
            _inProgress ??= new HashSet<Registration>();
            if (!_inProgress.Add(registration))
            {
                throw new InvalidOperationException($"Recursive dependency detected while making {registration.ImplementationType}.");
            }
            try
            {
                object instance;
                if (registration.Made?.Factory is { } factory)
                {
                    instance = factory();
                }
                else
                {
                    var parameterRules = registration.Made?.Parameters ?? _rules.Parameters;
                    var constructor = SelectConstructor(registration, parameterRules);
                    var arguments = constructor.GetParameters().Select(p => ResolveParameter(p, parameterRules)).ToArray();
                    instance = constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
                }
                if (_rules.PropertiesAndFields != null)
                {
                    InjectPropertiesAndFields(instance);
                }
                return instance;
            }
            finally
            {
                _inProgress.Remove(registration);
            }
        }

        /// <summary>
        /// The selector of the registration, else the one of the rules, else the single public
        /// constructor of the implementation.
        /// </summary>
        private ConstructorInfo SelectConstructor(Registration registration, ParameterSelector parameterRules)
        {
            var selector = registration.Made?.Constructor ?? _rules.FactoryMethod;
            if (selector != null)
            {
                return selector(registration.ImplementationType, p => CanResolve(p, parameterRules));
            }
            var constructors = registration.ImplementationType.GetConstructors();
            if (constructors.Length != 1)
            {
                throw new InvalidOperationException($"Unable to select a single public constructor of {registration.ImplementationType}: it has {constructors.Length}.");
            }
            return constructors[0];
        }

        private bool CanResolve(ParameterInfo parameter, ParameterSelector parameterRules)
        {
            if (parameterRules != null && parameterRules.TryGetKeyed(parameter, out var serviceType, out var serviceKey))
            {
                return HasKeyed(serviceType, serviceKey);
            }
            return HasDefault(parameter.ParameterType) || parameter.HasDefaultValue;
        }

        private object ResolveParameter(ParameterInfo parameter, ParameterSelector parameterRules)
        {
            if (parameterRules != null && parameterRules.TryGetKeyed(parameter, out var serviceType, out var serviceKey))
            {
                return Get(Find(serviceType, serviceKey));
            }
            if (!HasDefault(parameter.ParameterType) && parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            return Resolve(parameter.ParameterType);
        }

        private sealed class Registration
        {
            public Registration(Type implementationType, IReuse reuse, Made made, object serviceKey)
            {
                ImplementationType = implementationType;
                Reuse = reuse ?? DryIoc.Reuse.Transient;
                Made = made;
                ServiceKey = serviceKey;
            }

            public Type ImplementationType { get; }
            public IReuse Reuse { get; }
            public Made Made { get; }
            public object ServiceKey { get; }

            /// <summary>The registered instance, or the singleton once made.</summary>
            public object Instance { get; set; }
        }
    }
}
