/*
 * Base for dialog windows driven by a view model through bindings instead of code. SetDataContext
 * binds LCDialogResult to the object's DialogResult and pushes the window's visibility into its
 * IsVisible. A non-null result arriving while the window is shown becomes the window's
 * DialogResult and hides it. Every Closing, including Escape and IWindow.Close, is cancelled and
 * turned into hiding, so the instance stays alive.
 */
using DevExpress.Xpf.Core;
using AlbeDor.ViewModel.Base;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows
{
    public class ModalWindow : ThemedWindow, IWindow
    {
        /// <summary>
        /// The name passed by each derived window becomes WindowName. CenterOwner only takes effect
        /// when SetOwner has run before the window is shown.
        /// </summary>
        protected ModalWindow(string name)
        {
            WindowName = name;
            KeyDown += OnKeyDown;
            Closing += OnClosing;
            IsVisibleChanged += OnIsVisibleChanged;
            RoundWindowCorners = false;
            this.ShowInTaskbar = false;
            this.WindowStyle = WindowStyle.ToolWindow;
            this.UseLayoutRounding = true;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ResizeMode = ResizeMode.NoResize;
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>
        /// 设计DialogResult为自定义依赖属性，方便viewModel驱使
        /// </summary>
        public bool? LCDialogResult
        {
            get { return (bool?)GetValue(LCDialogResultProperty); }
            set { SetValue(LCDialogResultProperty, value); }
        }

        public static readonly DependencyProperty LCDialogResultProperty =
            DependencyProperty.Register("LCDialogResult", typeof(bool?), typeof(ModalWindow),
                new PropertyMetadata(null, OnLCDialogResultChanged));


        private static void OnLCDialogResultChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var wind = (ModalWindow)sender;
            // A null result or one arriving while hidden is ignored. Example: the view model sets
            // DialogResult to true, the binding delivers true, the window's DialogResult becomes
            // true and it hides.
            if (wind.Visibility == Visibility.Visible && e.NewValue != null)
            {
                // The view model's result becomes the window's DialogResult as it is.
                wind.DialogResult = (bool?)e.NewValue;
                // Hiding is how the window goes away, since OnClosing cancels each close.
                wind.Visibility = Visibility.Hidden;
            }
        }

        public static readonly DependencyProperty IsVisibilityProperty =
            DependencyProperty.Register("IsVisibility", typeof(bool), typeof(ModalWindow),
                new FrameworkPropertyMetadata(false));

        public bool IsVisibility
        {
            get { return (bool)GetValue(IsVisibilityProperty); }
            set { SetValue(IsVisibilityProperty, value); }
        }

        object IWindow.DataContext { get { return DataContext; } }
        event EventHandler IWindow.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
        public string WindowName { get; private set; }

        void IWindow.Close() { Close(); }
        void IWindow.Show() { Show(); }
        public virtual void SetDataContext(object dataContext)
        {
            // The same object passed again is skipped, so each distinct data context gets both
            // bindings once, with itself as explicit Source.
            if (DataContext != dataContext)
            {
                DataContext = dataContext;
                // The window writes into the source's IsVisible and never reads it; nameof only
                // supplies the property name the source must have.
                SetBinding(IsVisibilityProperty, new Binding
                {
                    Source = DataContext,
                    Path = new PropertyPath(nameof(IsVisible)),
                    Mode = BindingMode.OneWayToSource,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                // Default OneWay mode carries the source's DialogResult into LCDialogResult, which
                // runs OnLCDialogResultChanged.
                SetBinding(LCDialogResultProperty, new Binding
                {
                    Source = DataContext,
                    Path = new PropertyPath(nameof(DialogResult))
                });
            }
        }

        public void SetOwner(IWindow owner)
        {
            // The owner is taken once, only while not Visible; an IWindow that isn't a Window
            // leaves Owner null.
            if (Visibility != Visibility.Visible && Owner == null)
                Owner = owner as Window;
        }

        void IWindow.ShowDialog()
        {
            ShowDialog();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden and Collapsed both give false.
            IsVisibility = Visibility == Visibility.Visible;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                Close();
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Resources["BorderBrushNew"] is System.Windows.Media.SolidColorBrush brush)
                this.BorderBrush = brush;
        }
    }
}
