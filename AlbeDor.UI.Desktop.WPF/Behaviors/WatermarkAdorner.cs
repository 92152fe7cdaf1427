/*
 * Adorner that shows a watermark object as half-transparent content over a Control. It holds one
 * ContentPresenter as its only visual child, sized to the control's rendered size and offset by
 * the control's left and top margin plus padding. Its Visibility follows the adorned element's
 * IsVisible through a binding, and it ignores hit testing so clicks reach the control below.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Behaviors
{
    using Control = System.Windows.Controls.Control;
    class WatermarkAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;

        public WatermarkAdorner(UIElement adornedElement, object watermark) : base(adornedElement)
        {
            IsHitTestVisible = false;
            IsClipEnabled = true;

            _contentPresenter = new ContentPresenter();
            _contentPresenter.Content = watermark;
            _contentPresenter.Opacity = 0.5;
            // Control casts AdornedElement, so the adorned element must be a Control or this
            // constructor throws InvalidCastException.
            _contentPresenter.Margin = new Thickness(Control.Margin.Left + Control.Padding.Left, Control.Margin.Top + Control.Padding.Top, 0, 0);
            // List-style ItemsControls get a centered watermark; a ComboBox keeps the top-left
            // placement.
            if (Control is ItemsControl && !(Control is ComboBox))
            {
                _contentPresenter.VerticalAlignment = VerticalAlignment.Center;
                _contentPresenter.HorizontalAlignment = HorizontalAlignment.Center;
            }

            var binding = new Binding("IsVisible") { Source = adornedElement, Converter = new BooleanToVisibilityConverter() };
            SetBinding(VisibilityProperty, binding);
        }

        protected override int VisualChildrenCount { get { return 1; } }

        private Control Control { get { return (Control)AdornedElement; } }

        protected override Visual GetVisualChild(int index)
        {
            return _contentPresenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(Control.RenderSize);
            return Control.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
