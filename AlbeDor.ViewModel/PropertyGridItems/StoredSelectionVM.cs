/*
 * Shows how many entities a stored selection holds, as a disabled numeric field appended to the
 * base tree view model's standard properties.
 */
using System;
using System.Collections.Generic;
using AlbeDor.UI.Strings;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems
{
    public class StoredSelectionVM<T> : Base.TreeVM<T> where T : StoredSelection
    {
        public StoredSelectionVM(T model) : base(model) { }

        public int Count
        {
            get { return Model.Entities.Count; }
            // The setter does nothing, so any value the grid writes back is discarded. The
            // displayed number always comes from Model.Entities.Count.
            set { }
        }

        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            List<ControlDescription> baseProperties = base.GetStandardPropertyColl();

            baseProperties.AddRange(new[]
            {
                new ControlDescription()
                {
                    PropertyName = nameof(Count),
                    DisplayName = Resources.Count,
                    Control = ControlEnum.TextEditorWithMask,
                    Mask = "g0",
                    MaskType = MaskEnum.Numeric,
                    IsEnabled = false,
                    Category = Resources.General
                }
            });
            return baseProperties;
        }
    }
}
