/*
 * Adds an attached Path property to TreeListColumn. Setting it binds the column one way to that
 * member of the row object.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public static class TreeListColumnBindingHelper
    {
        public static string GetPath(TreeListColumn obj)
        {
            return (string)obj.GetValue(PathProperty);
        }

        public static void SetPath(TreeListColumn obj, string value)
        {
            obj.SetValue(PathProperty, value);
        }
        public static readonly DependencyProperty PathProperty =
          DependencyProperty.RegisterAttached("Path", typeof(string), typeof(TreeListColumnBindingHelper), new PropertyMetadata(new PropertyChangedCallback(
              (d, e) =>
              {
                  var prop = e.NewValue as string;
                  if (!string.IsNullOrWhiteSpace(prop))
                  {
                      // For example, Path="Name" produces the binding path "RowData.Row.Name". A
                      // null or blank Path leaves the column's current binding as it is.
                      var data = new Binding("RowData.Row." + e.NewValue.ToString()) { Mode = BindingMode.OneWay };
                      (d as TreeListColumn).Binding = data;
                  }
              })));
    }
}
