/*
 * Event data listing engine components that were added.
 */
using System.Collections.Generic;
using AlbeDor.Engine3D.VCL.Interfaces;

namespace AlbeDor.Engine3D.VCL;

public class VisualComponentAddedEventArgs : EventArgs
{
    public IEnumerable<IEngineComponent> AddedComponents { get; set; }
}
