/*
 * A view that exposes a ScenarioPlayerVM dependency property and takes part in the application's
 * block system through IBlock. It always reports the CadVideoPlayer block and shows a close
 * button, no pin button, and allows dragging.
 */
using AlbeDor.ViewModel.Base;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// VideoPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayer : UserControl, IBlock
    {
        #region 依赖属性
        /// <summary>
        /// Has no default player and no change callback, so a new value reaches the view only
        /// through bindings.
        /// </summary>
        public static readonly DependencyProperty ScenarioPlayerProperty
            = DependencyProperty.Register("ScenarioPlayer", typeof(ScenarioPlayerVM), typeof(VideoPlayer), new FrameworkPropertyMetadata(null));
        public ScenarioPlayerVM ScenarioPlayer
        {
            get => (ScenarioPlayerVM)GetValue(ScenarioPlayerProperty);
            set => SetValue(ScenarioPlayerProperty, value);
        }
        #endregion

        public VideoPlayer()
        {
            InitializeComponent();
        }
        public BlocksEnum BlockName
        {
            get
            {
                return BlocksEnum.CadVideoPlayer;
            }
        }
        public bool ShowCloseButton => true;
        public bool ShowPinButton => false;
        public bool AllowDrag => true;
        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so a caller on another thread
            // waits until the DataContext is set. The DataContext is set on the inner Content, not
            // on this control, and owner is not used.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (Content as FrameworkElement).DataContext = dataContext;
            }));
        }
    }
}
