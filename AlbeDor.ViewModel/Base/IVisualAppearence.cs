using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// An object the property grid can show: it lists the rows for each appearance type and raises
    /// Refresh when that list should be read again.
    /// </summary>
    public interface IVisualAppearence
    {
        event EventHandler Refresh;

        List<ControlDescription> GetVisualAppearenceMap(VisualAppearenceTypes type);
    }
}
