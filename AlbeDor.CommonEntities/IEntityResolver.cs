/*
 * Resolves service instances by generic type, by a Type, or as a sequence.
 */
namespace AlbeDor.CommonEntities;

public interface IEntityResolver
{
	T Resolve<T>() where T : class;

	object Resolve(Type serviceType);

	IEnumerable<T> ResolveMany<T>();
}
