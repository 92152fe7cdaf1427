/*
 * Common contract for object-picking windows. It exposes the selected scene object and its change
 * event, a view-loaded hook, and activate and deactivate calls.
 */
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.DialogWindows;
public interface ISelectObject
{
    public event EventHandler SelectedObjectChanged;

    public SaveLoadDto SelectedEntity { get; set; }

    void ViewLoaded();

    void Activate();
    void Deactivate();
}
