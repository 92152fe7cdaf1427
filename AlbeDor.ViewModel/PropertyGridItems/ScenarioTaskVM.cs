/*
 * Shows a scenario task in the property grid through the raster-aware base view model, passing the
 * model and available rasters straight to it.
 */
using System.Collections.Generic;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.PropertyGridItems.Base;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.ViewModel.PropertyGridItems;

public class ScenarioTaskVM<T> : EntityToPlayWithRasterVM<T> where T : ScenarioTask
{
	public ScenarioTaskVM(T model, IEnumerable<Raster> rasters) : base(model, rasters)
	{
	}

	protected override void SetDuration(long value)
	{
	}
}
