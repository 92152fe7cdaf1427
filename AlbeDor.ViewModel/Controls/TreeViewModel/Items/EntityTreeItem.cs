/*
 * Base tree row that wraps one model object (Context) and exposes what the tree shows: id, parent
 * id, display name, icon, info texts and column switches, mostly virtual for subclasses. It
 * listens to the object's NameChanged event. While IsDisplay is set, it posts property
 * notifications to the UI dispatcher at background priority. Rows with equal ParentId are ranked
 * by comparing display names, and equality and hashing go by Id. UnsubscribeFromAllEvents is the
 * teardown step that detaches handlers and drops Context, and subclasses extend it to release
 * their own references.
 */
using DevExpress.Mvvm;
using AlbeDor.Model.Entities.Base;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Commands;
using AlbeDor.Model.Entities.Playing.Effects;
using System.ComponentModel;
using AlbeDor.UI.Strings;
using AlbeDor.Global;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class EntityTreeItem : BindableBase,
        ITreeItemComparable
    {
        public event EventHandler ChildrenOrderChange;
        public EntityTreeItem(LCObject obj, FilterType filterType)
        {
            // AddCommand invokes CreateChild, which does nothing here unless a subclass overrides
            // it.
            AddCommand = new RelayCommand(CreateChild);
            FilterType = filterType;
            _icon = TreeIcons.None;
            Context = obj;
            Context.NameChanged += OnNameChanged;
        }
        /// <summary>
        /// Chains to the first constructor, which resets the icon to None, and then stores the
        /// given icon.
        /// </summary>
        public EntityTreeItem(LCObject obj, TreeIcons icon, FilterType filterType) : this(obj, filterType)
        {
            _icon = icon;
        }
        /// <summary>
        /// Falls back to 0 once Context has been cleared, which also changes the hash code and the
        /// equality result below.
        /// </summary>
        public int Id => Context?.Id ?? 0;
        public virtual int ParentId => Context?.ParentId ?? 0;
        public ICommand AddCommand { get; }

        public virtual TreeIcons Icon => _icon;
        private TreeIcons _icon = TreeIcons.None;

        // 能否复制层、作业页、装置地址、相机、画板
        public virtual bool CanCopy => false;
        // 能否剪切基本的实体
        public virtual bool CanCut => false;
        public virtual FilterType FilterType { get; }

        // 视图端是否正在处理或者即将处理
        public bool IsDisplay { get; set; }

        public bool IsInFilter { get; set; }

        public LCObject Context { get; private set; }

        public virtual bool Visible { get => true; set { } }

        public virtual bool Freeze { get => false; set { } }

        public virtual bool EnableFreezeColumn => false;
        public virtual bool EnableVisibleColumn => false;
        public virtual bool EnableAddColumn => false;
        public virtual string DisplayName => Context?.DisplayName ?? string.Empty;
        public virtual string Info => string.Empty;
        public virtual string Info2 => string.Empty;
        public virtual bool TryCompareTo(ITreeItemComparable item, out int result)
        {
            result = 0;
            // Only rows sharing a ParentId are ranked, using Helper.AlphaNumComparator on
            // DisplayName. Otherwise the method returns false and the result is 0.
            if (ParentId == item.ParentId && item is EntityTreeItem etIi)
            {
                result = Helper.AlphaNumComparator(DisplayName, etIi.DisplayName);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 通知属性改变，在程序关闭的时候不通知
        /// </summary>
        /// <param name="propertyName"></param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            Application.Current.Dispatcher?.BeginInvoke(DispatcherPriority.Background,
            new Action(() => { RaisePropertyChanged(propertyName); }));
        }
        public virtual void UnsubscribeFromAllEvents()
        {
            // Returns early when Context is already null, so a second call leaves the event alone.
            if (Context == null)
            {
                return;
            }
            Context.NameChanged -= OnNameChanged;
            Context = null;
        }


        protected virtual void CreateChild(object obj)
        {
        }
        protected void UpdateIcon(TreeIcons icon)
        {
            _icon = icon;
            TryNotifyPropertyChanged(nameof(Icon));
        }
        protected void ChangeChildrenOrder()
        {
            ChildrenOrderChange?.Invoke(this, EventArgs.Empty);
        }
        private void OnNameChanged(object sender, EventArgs e)
        {
            TryNotifyPropertyChanged(nameof(DisplayName));
        }
        /// <summary>
        /// Notifications are dropped, not queued, while the row is not marked IsDisplay.
        /// </summary>
        protected void TryNotifyPropertyChanged(string propertyName)
        {
            if (IsDisplay)
            {
                NotifyPropertyChanged(propertyName);
            }
        }

        public override int GetHashCode()
        {
            return Id;
        }
        public override bool Equals(object obj)
        {
            if (!(obj is EntityTreeItem et))
            {
                return false;
            }
            return et.Id == Id;
        }


    }
}
