using System;
using System.Collections.Generic;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Utils.CustomEventArgs
{
    /// <summary>
    /// Objects put on or taken off a layer.
    /// </summary>
    public class LayeredObjectsEventArgs : EventArgs
    {
        public LayeredObjectsEventArgs(IEnumerable<LCLayeredObject> objects)
        {
            Objects = objects;
        }

        public IEnumerable<LCLayeredObject> Objects { get; }
    }
}
