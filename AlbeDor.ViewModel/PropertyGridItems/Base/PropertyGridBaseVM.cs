/*
 * Base for property-grid view models: derived classes build the row list for each
 * VisualAppearenceTypes value, callers fetch it through GetVisualAppearenceMap, and DoRefresh
 * raises Refresh to tell listeners the rows should be fetched again.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.PropertyGridItems.Base
{
    public abstract class PropertyGridBaseVM<T> : BaseViewModel<T> , IVisualAppearence, IDisposable
    {
        public event EventHandler Refresh;

        protected abstract List<ControlDescription> VisualAppearenceMap(VisualAppearenceTypes type);

        protected PropertyGridBaseVM(T model) : base(model)
        {
        }

        public List<ControlDescription> GetVisualAppearenceMap(VisualAppearenceTypes type)
        {
            return VisualAppearenceMap(type);
        }

        #region Dispose
        /// <summary>
        /// The finalizer calls the same Dispose that callers use.
        /// </summary>
        ~PropertyGridBaseVM() { Dispose(); }

        public virtual void Dispose()
        {
        }
        #endregion

        protected void DoRefresh()
        {
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
