/*
 * Shows an effect under its track, labelled with a fixed prefix before the effect's own name, and
 * decides whether the effect may be dragged.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;

using System.ComponentModel;
using System.Linq;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    /// <summary>
    /// 样式
    /// </summary>
    public class EffectTreeItem : TrackChildTreeItem, IDrag
    {
        private Effect _effect;
        private readonly string _prefix;
        /// <summary>
        /// The effect's Parent must be a Track, because the explicit cast for the base constructor
        /// throws otherwise.
        /// </summary>
        public EffectTreeItem(Effect obj, FilterType filterType) : base((Track)obj.Parent, obj, filterType)
        {
            _effect = obj;
            _prefix = "_effect";
        }

        public override string DisplayName => _prefix + " " + _effect?.DisplayName;
        

        #region 拖拽功能
        public bool CanDrag(bool isCopy)
        {
            // 不能拖拽已经应用于变换的效果
            if (!isCopy)
            {
                // A move is refused when any Transition under the effect's parent names this
                // effect as its first or second item. Copies skip this check and are always
                // allowed.
                if (_effect.Parent is LCObject scene)
                {
                    if (scene.GetAllChildren<Transition>().Any(a => a.GetFirstItemId() == _effect.Id ||
                        a.GetSecondItemId() == _effect.Id))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _effect = null;
        }
    }
}
