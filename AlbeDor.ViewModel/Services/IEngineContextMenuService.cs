/*
 * Context menu service for the engine view. It takes Windows Forms mouse events, raises
 * OpenMenuRequested, and receives buttons through UpdateVM.
 */
using AlbeDor.ViewModel.MenuVM;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AlbeDor.ViewModel.Services;

public interface IEngineContextMenuService
{
    event EventHandler OpenMenuRequested;
    Action UpdateMenu { get; set; }
    void MouseDown(MouseEventArgs e);
    void MouseUp(MouseEventArgs e);
    void UpdateVM(List<BaseButtonVM> menuVM);
}
