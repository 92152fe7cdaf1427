/*
 * Keeps the tag filter for an effect list. Tags starts with the fixed All item, an optional
 * Favourites item and Untagged, followed by added tags, kept unique ignoring case. Setting
 * SelectedTag raises TagsChanged with the tag text, and HasTags tests an item's tag list against
 * the current choice. Reset rebuilds the fixed items and returns the selection to All.
 */
using JetBrains.Annotations;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.DialogWindows.ChangeEffect
{
    public class TagItemViewModel : Notifier
    {
        #region Fields

        private string _tag;
        private bool _isSelected;

        #endregion


        #region Properties

        public string Tag
        {
            get => _tag;
            set
            {
                if (value != _tag)
                {
                    _tag = value;
                    NotifyPropertyChanged(nameof(Tag));
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        #endregion


        #region Constructors

        public TagItemViewModel()
        {


        }

        #endregion
    }

    public class TagsContainerViewModel : Notifier
    {
        #region Properties

        /// <summary>
        /// Compares by reference with the current Favourites instance, which Reset replaces on
        /// every call.
        /// </summary>
        public bool IsFavouriteSelected => SelectedTag == _favouriteTag;
        public TagItemViewModel SelectedTag
        {
            get => _selectedTag;
            set
            {
                if (_selectedTag != value)
                {
                    _selectedTag = value;
                    NotifyPropertyChanged(nameof(SelectedTag));
                    // A null selection still notifies bindings but raises no TagsChanged.
                    if (_selectedTag != null)
                    {
                        TagsChanged?.Invoke(this, _selectedTag.Tag);
                    }
                }
            }
        }


        [CanBeNull]
        public event EventHandler<string> TagsChanged;
        #endregion


        #region Fields

        private TagItemViewModel _allTag;
        private TagItemViewModel _untaggedTag;
        private TagItemViewModel _favouriteTag;
        bool _isFavourites;
        private TagItemViewModel _selectedTag;
        private readonly HashSet<string> _tagsCore = new();

        #endregion


        #region Collection

        public ObservableCollection<TagItemViewModel> Tags { get; } = new();


        #endregion
        #region Constructors

        public TagsContainerViewModel(bool isFavourites = true)
        {
            _isFavourites = isFavourites;
            Reset();

        }

        #endregion

        #region Methods

        private void AddTag(string tag)
        {
            // Matches case-insensitively against every existing item, including the fixed ones, so
            // adding "all" or "UNTAGGED" creates nothing.
            var existingTag = Tags.FirstOrDefault(tvm => string.Equals(tvm.Tag, tag, StringComparison.InvariantCultureIgnoreCase));
            if(existingTag == null)
            {
                var newtagItemModelView = new TagItemViewModel()
                {
                    Tag = tag,
                    IsSelected = false,
                };
                Tags.Add(newtagItemModelView);
                
            }
        }

        public void AddTags(HashSet<string> tags)
        {
            foreach(var tag in tags)
            {
                AddTag(tag);
            }
        }

        /// <summary>
        /// New instances are created on each call, so SelectedTag always changes to the fresh All
        /// item and TagsChanged fires with "All". Tags added earlier are removed and must be added
        /// again.
        /// </summary>
        public void Reset()
        {
            Tags.Clear();
            _allTag = new TagItemViewModel() { Tag = "All" };
            _untaggedTag = new TagItemViewModel() { Tag = "Untagged" };
            _favouriteTag = new TagItemViewModel() { Tag = "Favourites" };
            Tags.Add(_allTag);
            if (_isFavourites)
            {
                Tags.Add(_favouriteTag);
            }
            Tags.Add(_untaggedTag);
            SelectedTag = _allTag;
        }
                
        bool HasTag(string tag)
        {
            return _selectedTag != null && 
                _selectedTag.Tag.Equals(tag, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// All accepts every list, and Untagged accepts an empty list. Otherwise a list entry must
        /// equal the selected tag's text ignoring case. For example, with "Red" selected,
        /// ["blue","RED"] gives true and [] gives false; with Untagged selected, ["Red"] gives
        /// false. With no selection, every list is rejected.
        /// </summary>
        public bool HasTags(List<string> tags)
        {
            if (SelectedTag != _allTag && 
                (tags.Count > 0 || SelectedTag != _untaggedTag))
            { 
                var matchingTag = tags.FirstOrDefault(HasTag);
                return matchingTag != null;
            }
            return true;
        }

        public void SelectTagAll()
        {
            SelectedTag = _allTag;
        }

        #endregion
    }
}
