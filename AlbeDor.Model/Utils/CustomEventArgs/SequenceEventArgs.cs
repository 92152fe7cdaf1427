using System;

namespace AlbeDor.Model.Utils.CustomEventArgs
{
    /// <summary>
    /// Raised after a sequence changed. IsChangeStartsOnly is true when only start times moved:
    /// no child and no transition was added or removed.
    /// </summary>
    public class SequenceEventArgs : EventArgs
    {
        public SequenceEventArgs(bool isChangeStartsOnly)
        {
            IsChangeStartsOnly = isChangeStartsOnly;
        }

        public bool IsChangeStartsOnly { get; }
    }
}
