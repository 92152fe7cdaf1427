/*
 * Edits an ordered list of composite colors: it works on a clone of the given CompositeColorList
 * and mirrors it in ColorItemsVm, one item view model per entry at the same index. Each operation
 * (add, delete, paste, move, or an item reporting a color change) updates both lists at the same
 * position and then raises ColorStackChanged with a new clone. Copy keeps one color in memory for
 * later pastes, and Dispose detaches the item handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Controls
{
    public class ColorStackViewModel : Notifier, IDisposable
    {
        public event Action<CompositeColorList> ColorStackChanged;

        private readonly IInteractionService _interactionService;

        /// <summary>
        /// Kept index-aligned with ColorItemsVm; item changes and deletes find a position in one
        /// list and apply it to the other.
        /// </summary>
        private readonly CompositeColorList _model;

        /// <summary>
        /// Color captured by copy; null until the first copy, which keeps PasteEnabled false.
        /// </summary>
        private CompositeColor? _storedColor;

        public ColorStackViewModel(CompositeColorList model, IInteractionService interactionService)
        {
            _model = model.Clone();
            _interactionService = interactionService;
            ColorItemsVm = new ObservableCollection<CompositeColorVM>();
            InitColorItemsVm();

            AddColor = new RelayCommand(x => OnAddColor(x as CompositeColorVM));

            DeleteColor = new RelayCommand(x => OnDeleteColor(x as CompositeColorVM));

            CopyColor = new RelayCommand(x => OnCopyColor(x as CompositeColorVM));

            PasteColor = new RelayCommand(x => OnPasteColor(x as CompositeColorVM)); 
        }

        #region Public Properties

        public ICommand AddColor { get; }
        public ICommand DeleteColor { get; }
        public ICommand CopyColor { get; }
        public ICommand PasteColor { get; }

        public ObservableCollection<CompositeColorVM>  ColorItemsVm { get; }

        #endregion
        #region Private Methods

        private void InitColorItemsVm()
        {
            foreach (var c in _model.Get)
            {
                var itemVm = new CompositeColorVM(c, _interactionService);
                itemVm.ColorChanged += ColorVM_ColorChanged;
                ColorItemsVm.Add(itemVm);
            }
        }

        /// <summary>
        /// Moves an item, with newIndex counted after the item is removed. For A, B, C, moving A to
        /// 2 first leaves B, C and then inserts at 2, giving B, C, A.
        /// </summary>
        public void ReplaceColor(CompositeColorVM color, int newIndex)
        {
            var oldIndex = ColorItemsVm.IndexOf(color);
            _model.Remove(oldIndex);
            _model.InsertAt(color.Model, newIndex);
            ColorItemsVm.RemoveAt(oldIndex);
            ColorItemsVm.Insert(newIndex, color);
            ColorStackChanged?.Invoke(_model.Clone());
        }

        /// <summary>
        /// Writes the changed item's model back at the item's current position, so the two lists
        /// must still line up.
        /// </summary>
        private void ColorVM_ColorChanged(object sender, EventArgs e)
        {
            if(!(sender is CompositeColorVM itemVm)) return;
            _model.Replace(ColorItemsVm.IndexOf(itemVm), itemVm.Model);
            ColorStackChanged?.Invoke(_model.Clone());
        }

        #endregion
        #region Commands

        private void OnAddColor(CompositeColorVM selectedColorVM)
        {
            // A new entry copies the last entry's color, or white when the stack is empty, and
            // goes after the selected item, or at the end when nothing is selected.
            var cpModel = ColorItemsVm.Count > 0 ? ColorItemsVm[ColorItemsVm.Count - 1].Model : CompositeColor.WhiteColor;
            var itemVm = new CompositeColorVM(cpModel, _interactionService);
            itemVm.ColorChanged += ColorVM_ColorChanged;
            if (selectedColorVM == null)
            {
                ColorItemsVm.Add(itemVm);
                _model.Add(cpModel);
            }
            else
            {
                var index = ColorItemsVm.IndexOf(selectedColorVM);
                ColorItemsVm.Insert(index + 1, itemVm);
                _model.InsertAt(cpModel, index + 1);
            }
            ColorStackChanged?.Invoke(_model.Clone());
        }

        private void OnDeleteColor(CompositeColorVM selectedColorVM)
        {
            if(ColorItemsVm.Count == 0) return;
            int index;
            CompositeColorVM itemVm;
            if (selectedColorVM == null)
            {
                // With no selection the last entry is removed; the index comes from the model,
                // which relies on both lists having the same count.
                index = _model.Count - 1;
                itemVm = ColorItemsVm[index];
            }
            else
            {
                index = ColorItemsVm.IndexOf(selectedColorVM);
                itemVm = selectedColorVM;
            }
            // Detached first so the removed item no longer writes into the model.
            itemVm.ColorChanged -= ColorVM_ColorChanged;
            _model.Remove(index);
            ColorItemsVm.RemoveAt(index);
            ColorStackChanged?.Invoke(_model.Clone());
        }

        private void OnCopyColor(CompositeColorVM selectedColorVM)
        {
            if (selectedColorVM == null) return;
            _storedColor = selectedColorVM.Model;
            NotifyPropertyChanged(nameof(PasteEnabled));
        }
        
        public bool PasteEnabled => _storedColor.HasValue;

        /// <summary>
        /// Placed like an added color: after the selected item, or at the end. Each paste builds a
        /// new item from the stored color, so one copy can be pasted many times.
        /// </summary>
        private void OnPasteColor(CompositeColorVM selectedColorVM)
        {
            if(!_storedColor.HasValue) return;
            var itemVm = new CompositeColorVM(_storedColor.Value, _interactionService);
            itemVm.ColorChanged += ColorVM_ColorChanged;
            if (selectedColorVM == null)
            {
                ColorItemsVm.Add(itemVm);
                _model.Add(_storedColor.Value);
            }
            else
            {
                var index = ColorItemsVm.IndexOf(selectedColorVM);
                ColorItemsVm.Insert(index + 1, itemVm);
                _model.InsertAt(_storedColor.Value, index + 1);
            }
            ColorStackChanged?.Invoke(_model.Clone());
        }
        #endregion
        #region Dispose Pattern

        /// <summary>
        /// Only the explicit Dispose path detaches handlers; the finalizer passes false and does
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var c in ColorItemsVm)
                {
                    c.ColorChanged -= ColorVM_ColorChanged;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ColorStackViewModel()
        {
            Dispose(false);
        }
        #endregion

    }
}
