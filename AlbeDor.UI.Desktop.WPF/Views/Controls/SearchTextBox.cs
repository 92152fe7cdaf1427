/*
 * Turns typed text and an EntitiesTreeFilter into one FilterCriteria, which is written to Filter
 * whenever the text or TreeFilter changes. Update detaches the text-change handler while it runs,
 * so resetting the text cannot re-enter it. TreeFilter's ClearText flag asks for a one-time wipe
 * of the text. SearchButton is enabled only while the text is non-empty.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using AlbeDor.ViewModel.Controls.TreeViewModel;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    public partial class SearchTextBox : UserControl
    {
        /// <summary>
        /// The default EntitiesTreeFilter is created once in the metadata, so every SearchTextBox
        /// that never sets TreeFilter shares that one instance.
        /// </summary>
        public static readonly DependencyProperty TreeFilterProperty =
            DependencyProperty.Register("TreeFilter", typeof(EntitiesTreeFilter), typeof(SearchTextBox),
                new PropertyMetadata(new EntitiesTreeFilter(new FilterType[0], true, true, true), OnTreeFilterChanged));

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter", typeof(FilterCriteria), typeof(SearchTextBox),
                new PropertyMetadata(new FilterCriteria(string.Empty, new FilterType[0], false, false)));

        public SearchTextBox()
        {
            InitializeComponent();
            UpdateButtonEnable();
            TbMain.EditValueChanged += OnEditValueChanged;
        }

        public EntitiesTreeFilter TreeFilter
        {
            get => (EntitiesTreeFilter) GetValue(TreeFilterProperty);
            set => SetValue(TreeFilterProperty, value);
        }

        private static void OnTreeFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchTextBox control = d as SearchTextBox;
            if(control != null)
            {
                control.Update();
            }
        }

        public FilterCriteria Filter
        {
            get => (FilterCriteria) GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            TbMain.Text = string.Empty;
        }

        private void OnEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            // Detaching first means any EditValueChanged raised by resetting TbMain.Text below
            // cannot call Update again mid-run; the handler is attached again at the end.
            TbMain.EditValueChanged -= OnEditValueChanged;
            if(TreeFilter != null)
            {
                // ClearText is a one-shot request: it wipes the text once and is reset to false,
                // so the next Update keeps what the user types.
                if(TreeFilter.ClearText)
                {
                    TbMain.Text = string.Empty;
                    TreeFilter.ClearText = false;
                }

                // ToArray copies FilterTypes, so later changes to TreeFilter's list leave this
                // snapshot alone. When TreeFilter is null, Filter keeps its last value and only
                // the button state is refreshed.
                Filter = new FilterCriteria(TbMain.Text, TreeFilter.FilterTypes.ToArray(),
                    TreeFilter.ShowHiddenItems, TreeFilter.ShowFreezeItems);
            }

            UpdateButtonEnable();
            TbMain.EditValueChanged += OnEditValueChanged;
        }

        private void UpdateButtonEnable()
        {
            SearchButton.IsEnabled = !string.IsNullOrEmpty(TbMain.Text);
        }

        /// <summary>
        /// As a struct, each Filter read is an independent copy, except that Types is shared by
        /// reference.
        /// </summary>
        public struct FilterCriteria
        {
            public FilterCriteria(string text, FilterType[] types, bool showHiddenItems, bool showFreezeItems)
            {
                Text = text;
                Types = types;
                ShowHiddenItems = showHiddenItems;
                ShowFreezeItems = showFreezeItems;
            }

            public string Text;
            public FilterType[] Types;
            public bool ShowHiddenItems;
            public bool ShowFreezeItems;
        }
    }
}
