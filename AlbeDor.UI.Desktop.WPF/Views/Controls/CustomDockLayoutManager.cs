/*
 * Supplies a DevExpress docking manager that turns off content redrawing while resizing and
 * installs an MVVM layout adapter. The adapter sends every item the manager asks about to one
 * shared layout group, creating that group in the layout root the first time it is needed.
 */
using System.Windows;
using DevExpress.Xpf.Docking;

using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public class CustomDockLayoutManager : DockLayoutManager
    {
        public CustomDockLayoutManager()
        {
            MVVMHelper.SetLayoutAdapter(this, new DockLayoutAdapter());
            RedrawContentWhenResizing = false;
        }

        public class DockLayoutAdapter : ILayoutAdapter
        {

            readonly string _panelHost = "PanelHost";

            public string Resolve(DockLayoutManager owner, object item)
            {
                // The group is looked up by name on every call, so it is created once and then
                // reused for all later items.
                var panelHost = owner.GetItem(_panelHost);
                if (panelHost == null)
                {
                    panelHost = new LayoutGroup()
                    {
                        Name = _panelHost,
                        DestroyOnClosingChildren = false,
                    };
                    owner.LayoutRoot.Add(panelHost);
                }
                return _panelHost;
            }
        }
    }
}
