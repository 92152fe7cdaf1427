/*
 * Wraps a scenario timeline control with a toolbar. The constructor takes the timeline from the
 * presenter inside Scroll, subscribes to its button-state event and syncs the buttons once. After
 * that, each click calls one timeline method, and every ButtonEnablesChange copies the timeline's
 * enable flags onto the forward, backward and play controls. The data context is set on the root
 * content element, not on the view itself.
 */
using System.Windows;
using System.Windows.Controls;
using AlbeDor.UI.Desktop.WPF.Views.Controls;
using AlbeDor.ViewModel.Base;


namespace AlbeDor.UI.Desktop.WPF.Views.Blocks
{
    /// <summary>
    /// ScenarioEditView.xaml 的交互逻辑
    /// </summary>
    public partial class ScenarioEditView : UserControl, IBlock
    {
        private ScenarioTimelineControl _timeline;
        public ScenarioEditView()
        {
            InitializeComponent();
            // This must follow InitializeComponent so that Scroll exists; the cast throws if the
            // presenter holds anything other than a ScenarioTimelineControl.
            _timeline = (ScenarioTimelineControl)Scroll.ContentPresenter1.Content;
            _timeline.ButtonEnablesChange += _timeline_ButtonEnablesChange; 
            // The initial sync is needed because the event only reports changes made after this
            // subscription.
            UpdateButtonsEnable();
        }

        public BlocksEnum BlockName => BlocksEnum.ScenarioEdit;

        public bool ShowCloseButton => true;

        public bool ShowPinButton => false;

        public bool AllowDrag => true;

        public void SetDataContext(object dataContext, IBlock owner = null)
        {
            // The data context targets the root element; if Content is not a FrameworkElement the
            // cast yields null and the assignment throws.
            Application.Current.Dispatcher.Invoke(delegate
            {
                (this.Content as FrameworkElement).DataContext = dataContext;
            });
        }


        private void _timeline_ButtonEnablesChange(object sender, System.EventArgs e)
        {
            UpdateButtonsEnable();

           
        }

        private void MagnifierPlus_Click(object sender, RoutedEventArgs e)
        {
            _timeline.MagnifierPlus();
        }

        private void MagnifierMinus_Click(object sender, RoutedEventArgs e)
        {
            _timeline.MagnifierMinus();
        }

        private void Backward_Click(object sender, RoutedEventArgs e)
        {
            _timeline.Backward();
        }

        private void Forward_Click(object sender, RoutedEventArgs e)
        {
            _timeline.Forward();
        }

        private void ToStart_Click(object sender, RoutedEventArgs e)
        {
            _timeline.ToStart();
        }

        private void ToFinish_Click(object sender, RoutedEventArgs e)
        {
            _timeline.ToFinish();
        }

        private void ChkBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value throws if the check box is ever in its indeterminate (null) state.
            _timeline.IsPlay = ChkBox.IsChecked.Value;
        }
        private void UpdateButtonsEnable()
        {
            ForwardBtn.IsEnabled = _timeline.ForwardBtnEnable;
            BackwardBtn.IsEnabled = _timeline.BackwardBtnEnable;
            ChkBox.IsEnabled = _timeline.PlayBtnEnable;
        }

    }
}
