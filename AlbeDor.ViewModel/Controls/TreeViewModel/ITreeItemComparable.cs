/*
 * Orders tree items under a ParentId. TryCompareTo reports whether a result was produced.
 */
namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public interface ITreeItemComparable
{
    int ParentId { get; }
    bool TryCompareTo(ITreeItemComparable item, out int result);
}
