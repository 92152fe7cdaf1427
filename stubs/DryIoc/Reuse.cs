// Stand-in for the DryIoc library (not served by any registry): a small dependency-injection container
// written from this project's composing roots. Reuse says how long a resolved object lives.
namespace DryIoc
{
    public interface IReuse
    {
    }

    public static class Reuse
    {
        /// <summary>One object per registration, made on the first resolve and kept by the container.</summary>
        public static readonly IReuse Singleton = new SingletonReuse();

        /// <summary>A new object on every resolve; the default when a registration gives no reuse.</summary>
        public static readonly IReuse Transient = new TransientReuse();

        private sealed class SingletonReuse : IReuse
        {
        }

        private sealed class TransientReuse : IReuse
        {
        }
    }

    public enum IfUnresolved
    {
        /// <summary>A service that cannot be resolved throws.</summary>
        Throw,
    }
}
