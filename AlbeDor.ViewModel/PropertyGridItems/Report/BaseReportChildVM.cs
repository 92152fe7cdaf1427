/*
 * Supplies the property-grid base for report child entities: a single enabled text editor bound to
 * the model's Name under the Section category. The attached property list is the same as the
 * standard one, and subclasses extend either list by calling the base method and appending to what
 * it returns.
 */
using AlbeDor.Model.Entities.Report;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Utils;
using System.Collections.Generic;
using Base = AlbeDor.ViewModel.PropertyGridItems.Base;

namespace AlbeDor.ViewModel.PropertyGridItems.Report
{
    public class BaseReportChildVM<T> : Base.TreeVM<T> where T : LCBaseReportChild
    {
        public BaseReportChildVM(T model) : base(model) { }
        /// <summary>
        /// Builds a new list on every call, so a caller can add entries to the result without
        /// changing what later calls return.
        /// </summary>
        protected override List<ControlDescription> GetStandardPropertyColl()
        {
            return new List<ControlDescription>
            {
                new ControlDescription
                {
                    PropertyName = nameof(Model.Name),
                    DisplayName = Resources.Name,
                    Control = ControlEnum.TextEdit,
                    IsEnabled = true,
                    Category = Resources.Section
                },
            };
        }

        /// <summary>
        /// Attached properties reuse the standard list, so a subclass overriding
        /// GetStandardPropertyColl changes both.
        /// </summary>
        protected override List<ControlDescription> GetAttachPropertyColl()
        {
            return GetStandardPropertyColl();
        }
    }
}
