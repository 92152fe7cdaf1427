/*
 * Shows the history actions of a bound view model in a list. It also carries a rollback command, a
 * glyph image and footer text as dependency properties. Assigning Source runs Update, which points
 * the list's ItemsSource at Source.HistoryActions, and a left-button release on the border closes
 * the popup.
 */
using DevExpress.Xpf.Core;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// HistoryActionsControl.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryActionsControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it defaults to null and no callback runs when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty SingleRollBackCommandProperty =
            DependencyProperty.Register(nameof(SingleRollBackCommand), typeof(ICommand), typeof(HistoryActionsControl));
        public ICommand SingleRollBackCommand { get => (ICommand)GetValue(SingleRollBackCommandProperty); set => SetValue(SingleRollBackCommandProperty, value); }


        /// <summary>
        /// The default DrawingImage is created once in the metadata, so every control left at the
        /// default shares that one instance.
        /// </summary>
        public static readonly DependencyProperty GlyphProperty =
          DependencyProperty.Register(nameof(Glyph), typeof(DrawingImage), typeof(HistoryActionsControl),
              new FrameworkPropertyMetadata(new DrawingImage()));
        public DrawingImage Glyph { get => (DrawingImage)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(HistoryActionViewModel), typeof(HistoryActionsControl),
                new FrameworkPropertyMetadata(null, OnSourceChanged));

        public HistoryActionViewModel Source { get => (HistoryActionViewModel)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

        /// <summary>
        /// Runs on every replacement of Source, including a reset to null. The list only changes
        /// when Update finds a non-null Source.
        /// </summary>
        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is HistoryActionsControl control)
                control.Update();
        }

        public static readonly DependencyProperty FooterProperty =
          DependencyProperty.Register(nameof(Footer), typeof(string), typeof(HistoryActionsControl),
              new FrameworkPropertyMetadata(string.Empty));

        public string Footer { get => (string)GetValue(FooterProperty); set => SetValue(FooterProperty, value); }


        public HistoryActionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A null Source leaves ItemsSource on the previous collection. Changes inside
        /// HistoryActions reach the list only through that collection's own notifications, not
        /// through this method.
        /// </summary>
        void Update()
        {
            if (Source != null)
                lvHistoryActions.ItemsSource = Source.HistoryActions;
        }//刷新历史记录

        /// <summary>
        /// Closing the popup here means a click on the border dismisses it without further
        /// handling.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PopupWindow.IsOpen = false;
        }
    }
}
