/*
 * Removes the objects behind the selected tree view items and drops them from the selection, both
 * inside one history container; the command is enabled while any tree item is selected.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

public class RemoveSelectedTreeViewItemCmd : CustomCommand
{
    private readonly LCObjectTreeViewModel _treeViewModel;

    public RemoveSelectedTreeViewItemCmd(LCObjectTreeViewModel treeViewModel)
    {
        _treeViewModel = treeViewModel;
        Predicate = new(_ => CanExecute());
    }

    public override void Execute(object parameter)
    {
        HistoryCommandBuilder.Current.OpenContainer();
        
        // 先对对象的容器进行删除管理的操作
        List<LCObject> objs = _treeViewModel.SelectedItems.Select(x => x.Context).ToList();
        HistoryCommandBuilder.Current.RemoveObjects(objs);
        // 接着让所选对象进行选中管理的操作
        HistoryCommandBuilder.Current.ExceptFromSelection(objs);

        // 最后封装
        HistoryCommandBuilder.Current.CloseContainer();
    }

    private bool CanExecute()
    {
        return _treeViewModel.SelectedItems.Any();
    }
}
