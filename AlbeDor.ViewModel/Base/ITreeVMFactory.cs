using AlbeDor.Model.Entities.Base;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.Base
{
    /// <summary>
    /// Builds the property-panel view model for a selection (see TreeVMFactory).
    /// </summary>
    public interface ITreeVMFactory
    {
        IVisualAppearence GetViewModel(List<LCObject> lcObjects);

        IVisualAppearence GetViewModel(LCObject lcObject);
    }
}
