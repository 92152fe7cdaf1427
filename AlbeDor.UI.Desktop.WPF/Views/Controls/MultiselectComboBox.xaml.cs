/*
 * Wraps a DevExpress combo editor named MultiSelectCombo, declared in XAML, behind three
 * dependency properties. ItemsSource and DisplayMember are copied onto the inner editor whenever
 * they change. SelectedItems flows both ways. Assigning it pushes the collection into the editor's
 * EditValue. A user edit replaces SelectedItems with a fresh collection built from EditValue, and
 * that assignment runs SelectNodes again.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls; 
public partial class MultiselectComboBox : UserControl {
    public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(MultiselectComboBox),
                new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

    /// <summary>
    /// On each user edit this is replaced with a new collection rather than changed in place, so a
    /// binding on it sees a property change.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<object>), typeof(MultiselectComboBox),
                new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));

    public static readonly DependencyProperty DisplayMemberProperty =
           DependencyProperty.Register("DisplayMember", typeof(string), typeof(MultiselectComboBox),
               new FrameworkPropertyMetadata(string.Empty, OnDisplayMemberChanged));

    public object ItemsSource {
        get { return GetValue(ItemsSourceProperty); }
        set { SetValue(ItemsSourceProperty, value); }
    }

    public ObservableCollection<object> SelectedItems {
        get { return (ObservableCollection<object>)GetValue(SelectedItemsProperty); }
        set { SetValue(SelectedItemsProperty, value); }
    }

    public string DisplayMember {
        get { return (string)GetValue(DisplayMemberProperty); }
        set { SetValue(DisplayMemberProperty, value); }
    }

    public MultiselectComboBox() {
        InitializeComponent();
    }

    static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as MultiselectComboBox).SetItemsSource();
    }

    static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as MultiselectComboBox).SelectNodes();
    }
    static void OnDisplayMemberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        (d as MultiselectComboBox).SetDisplayMember();
    }

    void SelectNodes() {
        // The handler is detached while EditValue is written. Otherwise pushing SelectedItems into
        // the editor would fire a change that rebuilds SelectedItems and assigns it again.
        MultiSelectCombo.EditValueChanged -= MultiSelectCombo_EditValueChanged;
        MultiSelectCombo.EditValue = SelectedItems;
        MultiSelectCombo.EditValueChanged += MultiSelectCombo_EditValueChanged;
    }

    void MultiSelectCombo_EditValueChanged(object sender, EditValueChangedEventArgs e) {
        // An EditValue that is null or not a List<object> yields an empty collection. For example,
        // a List of two items becomes an ObservableCollection holding the same two. Assigning it
        // calls SelectNodes, which writes it back into EditValue with this handler detached.
        SelectedItems = (MultiSelectCombo.EditValue as System.Collections.Generic.List<object>)?.ToObservableCollection() ?? new ObservableCollection<object>();
    }

    void SetItemsSource() {
        MultiSelectCombo.ItemsSource = ItemsSource;
    }
    void SetDisplayMember() {
        MultiSelectCombo.DisplayMember = DisplayMember;
    }
}
