// Stand-in for the DryIoc library (not served by any registry): a small dependency-injection container
// written from this project's composing roots. Made says how one registration makes its object: a
// constructor selector, keyed parameters, or a factory delegate.
namespace DryIoc
{
    public class Made
    {
        internal FactoryMethodSelector Constructor { get; private init; }
        internal ParameterSelector Parameters { get; private init; }
        internal virtual Func<object> Factory => null;

        public static Made Of(FactoryMethodSelector factoryMethod = null, ParameterSelector parameters = null)
        {
            return new Made { Constructor = factoryMethod, Parameters = parameters };
        }

        /// <summary>The object is made by calling the given factory (values it captures are passed as they are).</summary>
        public static TypedMade<TService> Of<TService>(Func<TService> serviceReturningFactory)
        {
            return new TypedMade<TService>(serviceReturningFactory);
        }

        public static implicit operator Made(FactoryMethodSelector factoryMethod)
        {
            return Of(factoryMethod);
        }

        public sealed class TypedMade<TService> : Made
        {
            private readonly Func<TService> _factory;

            internal TypedMade(Func<TService> factory)
            {
                _factory = factory;
            }

            internal override Func<object> Factory => () => _factory();
        }
    }

    /// <summary>Tells which registration fills a constructor parameter.</summary>
    public sealed class ParameterSelector
    {
        private readonly (System.Type Type, object ServiceKey)[] _keyedTypes;

        internal ParameterSelector((System.Type, object)[] keyedTypes)
        {
            _keyedTypes = keyedTypes;
        }

        /// <summary>A parameter that takes a TService is filled with the registration under serviceKey.</summary>
        public ParameterSelector Type<TService>(object serviceKey)
        {
            return new ParameterSelector(_keyedTypes.Append((typeof(TService), serviceKey)).ToArray());
        }

        /// <summary>The service type and key for the parameter, or false when no rule names it.</summary>
        internal bool TryGetKeyed(System.Reflection.ParameterInfo parameter, out System.Type serviceType, out object serviceKey)
        {
            foreach (var (type, key) in _keyedTypes)
            {
                if (parameter.ParameterType.IsAssignableFrom(type))
                {
                    (serviceType, serviceKey) = (type, key);
                    return true;
                }
            }
            (serviceType, serviceKey) = (null, null);
            return false;
        }
    }

    public static class Parameters
    {
        /// <summary>No parameter rules yet; add them with Type&lt;T&gt;(serviceKey).</summary>
        public static readonly ParameterSelector Of = new ParameterSelector([]);
    }
}
