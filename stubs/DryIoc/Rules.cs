// Stand-in for the DryIoc library (not served by any registry): a small dependency-injection container
// written from this project's composing roots. Rules choose the constructor and the injected members.
using System.Reflection;

namespace DryIoc
{
    /// <summary>Picks the constructor of an implementation; canResolve tells whether a parameter can be filled.</summary>
    public delegate ConstructorInfo FactoryMethodSelector(Type implementationType, Func<ParameterInfo, bool> canResolve);

    /// <summary>Lists the properties and fields of a type that the container fills.</summary>
    public delegate IEnumerable<MemberInfo> PropertiesAndFieldsSelector(Type implementationType);

    public static class FactoryMethod
    {
        /// <summary>
        /// The public constructor with the most parameters that can all be resolved (a parameter with a
        /// default value counts as resolvable).
        /// </summary>
        public static readonly FactoryMethodSelector ConstructorWithResolvableArguments = (type, canResolve) =>
            type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(canResolve))
            ?? throw new InvalidOperationException($"Unable to find a constructor of {type} whose arguments can all be resolved.");
    }

    public static class PropertiesAndFields
    {
        /// <summary>
        /// Public settable instance properties (no indexers) and public writable instance fields, except
        /// those of primitive types, enums, string and object. Only members whose type is registered are filled.
        /// </summary>
        public static readonly PropertiesAndFieldsSelector Auto = type =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.SetMethod is { IsPublic: true } && p.GetIndexParameters().Length == 0 && !IsPrimitive(p.PropertyType))
                .Cast<MemberInfo>()
                .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Where(f => !f.IsInitOnly && !IsPrimitive(f.FieldType)));

        private static bool IsPrimitive(Type type)
        {
            var elementType = type.IsArray ? type.GetElementType()! : type;
            return elementType.IsPrimitive || elementType.IsEnum || elementType == typeof(string) || elementType == typeof(object);
        }
    }

    public sealed class Rules
    {
        public static readonly Rules Default = new Rules(null, null, null);

        private Rules(FactoryMethodSelector factoryMethod, ParameterSelector parameters, PropertiesAndFieldsSelector propertiesAndFields)
        {
            FactoryMethod = factoryMethod;
            Parameters = parameters;
            PropertiesAndFields = propertiesAndFields;
        }

        internal FactoryMethodSelector FactoryMethod { get; }
        internal ParameterSelector Parameters { get; }
        internal PropertiesAndFieldsSelector PropertiesAndFields { get; }

        /// <summary>New rules with the given selectors; a null keeps the one these rules have.</summary>
        public Rules With(FactoryMethodSelector factoryMethod = null, ParameterSelector parameters = null, PropertiesAndFieldsSelector propertiesAndFields = null)
        {
            return new Rules(factoryMethod ?? FactoryMethod, parameters ?? Parameters, propertiesAndFields ?? PropertiesAndFields);
        }
    }
}
