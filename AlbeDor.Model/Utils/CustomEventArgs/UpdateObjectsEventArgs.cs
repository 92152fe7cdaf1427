using System;
using System.Collections.Generic;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;

namespace AlbeDor.Model.Utils.CustomEventArgs
{
    /// <summary>
    /// Objects added to or removed from a manager. For InformAction.RemoveAll, Objects is null.
    /// </summary>
    public class UpdateObjectsEventArgs : EventArgs
    {
        public UpdateObjectsEventArgs(List<LCObject> objects, InformAction action)
        {
            Objects = objects;
            Action = action;
        }

        public List<LCObject> Objects { get; }

        public InformAction Action { get; }
    }
}
