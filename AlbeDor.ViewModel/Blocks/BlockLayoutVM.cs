/*
 * Wraps one block's view and view model for a layout host, holding its caption, block name and
 * move and close flags. The constructor binds the view to the view model, and when a view model is
 * present it keeps Caption in step with that view model's Title. Setting Closed turns the view
 * model's IsActive on or off and notifies IsClosedChanged subscribers.
 */
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Blocks
{
    public class BlockLayoutVM : Notifier, IBlockLayoutViewModel
    {
        public event Action<BlockLayoutVM> IsClosedChanged;

        public BlockLayoutVM(string caption,
                             IBlock content,
                             BlockVM contentVM,
                             BlockNames blockName,
                             bool allowChangeLocation = true)
        {
            _contentVM = contentVM;
            BlockName = blockName;
            Caption = caption;
            Content = content;
            // Runs before the null check, so the view gets its data context even when contentVM is
            // null.
            Content.SetDataContext(contentVM, null);
            AllowChangeLocation = allowChangeLocation;

            if (contentVM == null)
                return;

            // Caption then follows the content's title. Without a view model no handler is
            // attached.
            contentVM.TitleChange += ContentVM_TitleChange;
        }

        private readonly BlockVM _contentVM;

        public bool AllowClose { get; set; } = true;

        public bool AllowChangeLocation { get; set; } = true;

        private string _caption;
        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                NotifyPropertyChanged(nameof(Caption));
            }
        }

        public IBlock Content { get; set; }

        public bool AllowMoving { get; set; }

        /// <summary>
        /// Starts closed, but the constructor does not go through the setter, so the view model's
        /// IsActive is left untouched until Closed is first assigned.
        /// </summary>
        private bool _closed = true;
        public bool Closed
        {
            get => _closed;
            set
            {
                // There is no equality check, so every assignment raises both notifications, even
                // when the value is unchanged.
                _closed = value;
                if (_contentVM != null)
                    _contentVM.IsActive = !_closed;
                IsClosedChanged?.Invoke(this);
                NotifyPropertyChanged(nameof(Closed));
            }
        }

        public BlockNames BlockName { get; private set; }
        public bool IsActive { get; set; }

        private void ContentVM_TitleChange(object sender, EventArgs e)
        {
            Caption = _contentVM.Title;
        }
    }
}
