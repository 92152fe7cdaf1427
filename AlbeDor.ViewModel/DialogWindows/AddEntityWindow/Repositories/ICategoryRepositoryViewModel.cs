/*
 * Contract for a repository list view model. LoadRepository fills SourceItems. The contract also
 * holds the column names and the filter and search strings. It tracks single and multiple
 * selection and raises events when the busy state, the selection or the selected items change.
 */
using AlbeDor.ViewModel.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
public interface ICategoryRepositoryViewModel
{
    event EventHandler BusyChanged;

    event EventHandler SelectionChanged;
    event EventHandler<IEnumerable<RepositoryItemVM>> SelectedItemsChanged;

    ObservableCollection<RepositoryItemVM> SourceItems { get; set; }

    RepositoryItemVM SelectedItem { get; set; }
    ObservableCollection<RepositoryItemVM> SelectedItems { get; set; }

    string ColumnNames { get; set; }
    string FilterCriteria { get; set; }
    string SearchString { get; set; }

    void LoadRepository();
}
