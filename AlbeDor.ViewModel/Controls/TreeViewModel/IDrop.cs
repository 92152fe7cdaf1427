/*
 * Lets a tree item check and accept a dropped entity, with a prefix string.
 */
namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public interface IDrop
{
    bool CanDrop(object entity, bool isCopy);
    void Drop(object entity, bool isCopy, string prefix);
}
