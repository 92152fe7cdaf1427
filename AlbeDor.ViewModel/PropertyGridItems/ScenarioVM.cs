using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;
using Resources = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.ViewModel.PropertyGridItems;

/// <summary>
/// Shows a scenario in the property grid through the raster-aware base view model, replacing the
/// base Name row with its own row placed first.
/// </summary>
public class ScenarioVM<T> : EntityToPlayWithRasterVM<T> where T : Scenario
{
	public ScenarioVM(T model, IEnumerable<Raster> rasters) : base(model, rasters)
	{
	}

	protected override void SetDuration(long value)
	{
	}

    /// <summary>
    /// Starts from the base rows, removes the Name row if one exists, and adds a Name row that
    /// commits its value when the editor loses focus.
    /// </summary>
    protected override List<ControlDescription> GetStandardPropertyColl()
    {
        var collection = base.GetStandardPropertyColl(); 
        var nameCtrlDescription = collection.FirstOrDefault(x => x.PropertyName == nameof(Name));

        if (nameCtrlDescription != null)
        {
            collection.Remove(nameCtrlDescription);
        }

        var newNameCtrlDescription = new ControlDescription
        {
            PropertyName = nameof(Name),
            DisplayName = Resources.Name,
            Control = ControlEnum.TextEditLostFocus,
            IsEnabled = !(Model is LCSceneEntity) || Model.ParentId <= 0,
            Category = Resources.General
        };

        // Inserting at index 0 puts Name at the top wherever the base list had placed it, and the
        // earlier removal keeps it from appearing twice.
        collection.Insert(0, newNameCtrlDescription);

        return collection;
    }
}
