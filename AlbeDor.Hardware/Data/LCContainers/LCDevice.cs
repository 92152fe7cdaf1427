/*
 * Holds a device's universes keyed by port; adding at a port already in use replaces that
 * universe, and readers only get a read-only wrapper.
 */
using System.Collections.ObjectModel;

namespace AlbeDor.Hardware.Data.LCContainers
{
    // AlbeDor Device 
    public abstract class LCDevice : Interfaces.ILCContainer
    {
        protected readonly Dictionary<int, LCUniverse> _universes = new();

        public ReadOnlyDictionary<int,LCUniverse> Universes => new (_universes);

        public virtual void AddUniverse(LCUniverse universe, int port) => _universes[port] = universe;
    }
}
