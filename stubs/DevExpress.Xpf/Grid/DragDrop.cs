// Plain stand-in for the DevExpress.Xpf.Grid drag-and-drop managers (not served by any registry):
// thin WPF types that let the project's code compile and run; no vendor code. Attached to a grid or
// tree list (or its view) through Interaction.Behaviors, a manager starts a WPF drag of the selected
// rows; the DataObject holds the manager under its type's full name, so a drop target reads
// DraggingRows from it.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Xpf.Grid.DragDrop
{
    public abstract class DragDropManagerBase : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register(nameof(AllowDrag), typeof(bool),
            typeof(DragDropManagerBase), new PropertyMetadata(true));
        public static readonly DependencyProperty DragElementTemplateProperty = DependencyProperty.Register(nameof(DragElementTemplate),
            typeof(DataTemplate), typeof(DragDropManagerBase));

        private Point? _pressPoint;

        public bool AllowDrag { get => (bool)GetValue(AllowDragProperty); set => SetValue(AllowDragProperty, value); }

        /// <summary>Stored only; no drag preview is drawn.</summary>
        public DataTemplate DragElementTemplate { get => (DataTemplate)GetValue(DragElementTemplateProperty); set => SetValue(DragElementTemplateProperty, value); }

        /// <summary>The rows being dragged: tree nodes in a tree list, row objects in a grid.</summary>
        public IList DraggingRows { get; private set; } = new System.Collections.Generic.List<object>();

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += OnPreviewMouseMove;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= OnPreviewMouseMove;
            base.OnDetaching();
        }

        /// <summary>Whether the drag may start; raises the manager's StartDrag event.</summary>
        protected abstract bool RaiseStartDrag();

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        private DataViewBase View => AssociatedObject as DataViewBase ?? (AssociatedObject as DataControlBase)?.ViewCore;

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var view = View;
            _pressPoint = view != null && view.CalcHitInfo(e.OriginalSource as DependencyObject).InRow ? e.GetPosition(AssociatedObject) : null;
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_pressPoint == null || e.LeftButton != MouseButtonState.Pressed || !AllowDrag)
                return;
            var delta = e.GetPosition(AssociatedObject) - _pressPoint.Value;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _pressPoint = null;
            var selected = View?.SelectedGridItems;
            if (selected == null || selected.Count == 0)
                return;
            DraggingRows = selected.Cast<object>().ToList();
            if (!RaiseStartDrag())
                return;
            System.Windows.DragDrop.DoDragDrop(AssociatedObject, new DataObject(typeof(DragDropManagerBase).FullName, this),
                DragDropEffects.Copy | DragDropEffects.Move);
        }
    }
}

namespace DevExpress.Xpf.Grid
{
    public class GridDragDropManager : DragDrop.DragDropManagerBase
    {
        protected override bool RaiseStartDrag() => true;
    }
}

namespace DevExpress.Xpf.Grid.TreeList
{
    public delegate void TreeListStartDragEventHandler(object sender, TreeListStartDragEventArgs e);

    public class TreeListStartDragEventArgs : EventArgs
    {
        public bool CanDrag { get; set; } = true;
    }

    public class TreeListDragDropManager : DragDrop.DragDropManagerBase
    {
        public event TreeListStartDragEventHandler StartDrag;

        protected override bool RaiseStartDrag()
        {
            var e = new TreeListStartDragEventArgs();
            StartDrag?.Invoke(this, e);
            return e.CanDrag;
        }
    }
}
