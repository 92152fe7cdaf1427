/*
 * Lets a tree item report whether it can be dragged as a copy or not.
 */
namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public interface IDrag
{
    bool CanDrag(bool isCopy);
}
