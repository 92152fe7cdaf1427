// Stand-in for DevExpress.Mvvm (not served by any registry): the grid row click arguments of
// DevExpress.Mvvm.Xpf, written from this project's callers (the scheduler lists' row double-click
// commands).
namespace DevExpress.Mvvm.Xpf
{
    /// <summary>
    /// Argument of a grid's row click command: the clicked row's item.
    /// </summary>
    public class RowClickArgs
    {
        public RowClickArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
