/*
 * Contract for a report page to supply control descriptions for its standard properties.
 */
using AlbeDor.ViewModel.Utils;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Report;
public interface IReportVisualizationPageVM<out T>
{
    List<ControlDescription> GetStandardPropertyColl();
}
