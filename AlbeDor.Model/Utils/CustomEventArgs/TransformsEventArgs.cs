using System;
using AlbeDor.CommonEntities;

namespace AlbeDor.Model.Utils.CustomEventArgs
{
    /// <summary>
    /// Carries the new transforms of whatever changed, e.g. the selection's transform box.
    /// </summary>
    public class TransformsEventArgs : EventArgs
    {
        public TransformsEventArgs(Transforms transforms)
        {
            Transforms = transforms;
        }

        public Transforms Transforms { get; }
    }
}
