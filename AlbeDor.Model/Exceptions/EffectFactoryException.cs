/*
 * Exception whose message names an effect type the factory could not find.
 */
namespace AlbeDor.Model.Exceptions
{
    public class EffectFactoryException: Exception
    {
        public EffectFactoryException(string type) :
            base($"EffectFactory: Type {type} is not found.") { }
    }
}
