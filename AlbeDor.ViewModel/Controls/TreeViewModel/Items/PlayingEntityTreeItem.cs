/*
 * Base row for playing entities that shows the entity's duration as Info2 and reports parent
 * changes. It listens to TotalTicksChanged and ParentIdChanged. It posts notifications for Info2
 * and ParentId without checking IsDisplay. Subclasses can react to reparenting by overriding
 * OnParentChanged.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.ViewModel.Enums;
using System;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public abstract class PlayingEntityTreeItem : EntityTreeItem
    {
        private PlayingEntity _entityToPlay;
        private string _duration = string.Empty;

        public PlayingEntityTreeItem(PlayingEntity obj, FilterType filterType) : base(obj, filterType)
        {
            Init(obj);
        }

        public PlayingEntityTreeItem(PlayingEntity obj, TreeIcons icon, FilterType filterType) : base(obj, icon, filterType)
        {
            Init(obj);
        }

        private void Init(PlayingEntity obj)
        {
            _entityToPlay = obj;
            _entityToPlay.ParentIdChanged += OnParentIdChanged;
            _entityToPlay.TotalTicksChanged += OnDurationChanged;
            // Computes the duration text once at start, so Info2 is filled before any change event
            // arrives.
            OnDurationChanged(null, EventArgs.Empty);
        }

        private void OnDurationChanged(object sender, EventArgs e)
        {
            // Ticks are divided by 1000 and printed with at most one decimal, followed by
            // Resources.Second. For example, 2540 gives "2.5" and 3000 gives "3".
            _duration = _entityToPlay == null ? string.Empty : (_entityToPlay.TotalTicks / 1000D).ToString("0.#") + Resources.Second;
            NotifyPropertyChanged(nameof(Info2));
        }

        public override void UnsubscribeFromAllEvents()
        {
            // Its own handlers are detached before base teardown clears Context.
            _entityToPlay.TotalTicksChanged -= OnDurationChanged;
            _entityToPlay.ParentIdChanged -= OnParentIdChanged;
            _entityToPlay = null;

            base.UnsubscribeFromAllEvents();
        }

        protected virtual void OnParentChanged()
        {
        }

        public override string Info2 => _duration;

        private void OnParentIdChanged(object sender, EventArgs e)
        {
            OnParentChanged();
            NotifyPropertyChanged(nameof(ParentId));
        }
    }
}
