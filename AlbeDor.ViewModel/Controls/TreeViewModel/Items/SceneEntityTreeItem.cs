/*
 * Presents a scene entity as a tree node that sorts among its siblings either by cluster dimension
 * or by name. It accepts other scene entities as pasted children. Whether the parent is a radial
 * or a cartesian cluster is recorded at construction, and that choice decides the comparison in
 * TryCompareTo. After UnsubscribeFromAllEvents the entity reference is null, so cutting, pasting
 * and comparing all report false.
 */
using System;
using System.Linq;
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using DevExpress.Utils.Extensions;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class SceneEntityTreeItem : SceneObjectTreeItem, IPasteEntity
{
    private LCSceneEntity _se;
    private bool _parentIsRadialCluster;
    private bool _parentIsCartesianCluster;

    public SceneEntityTreeItem(LCSceneEntity obj, TreeIcons icon, FilterType filterType)
        : base(obj, icon, TreeIcons.GroupLock, filterType)
    {
        _se = obj;
        _parentIsRadialCluster = obj.Parent is LCRadialCluster;
        _parentIsCartesianCluster = obj.Parent is LCCartesianCluster;
        _se.ParentChanged += SceneObjectParentChanged;
    }

    private void SceneObjectParentChanged()
    {
        // Announces a ParentId change so listeners re-read it when the entity is given a new
        // parent.
        NotifyPropertyChanged(nameof(ParentId));
    }

    public override void UnsubscribeFromAllEvents()
    {
        base.UnsubscribeFromAllEvents();
        _se.ParentChanged -= SceneObjectParentChanged;
        _parentIsRadialCluster = _se.Parent is LCRadialCluster;
        _parentIsCartesianCluster = _se.Parent is LCCartesianCluster;
        _se = null;
    }

    public override bool CanCopy => true;

    /// <summary>
    /// Locked entities and members of any cluster cannot be cut.
    /// </summary>
    public override bool CanCut => _se != null && !_se.IsLocked && _se.Parent is not LCBaseCluster;

    public override bool TryCompareTo(ITreeItemComparable item, out int result)
    {
        result = 0;
        if (_se != null && this.ParentId == item.ParentId && item is SceneEntityTreeItem __seItem)
        {
            // Radial cluster children compare with CompareXTo, and cartesian cluster children use
            // the full dimension CompareTo. All other entities fall back to alphanumeric
            // display-name order.
            if (_parentIsRadialCluster)
            {
                result = _se.Dimension.CompareXTo(__seItem._se.Dimension);
                return true;
            }
            if (_parentIsCartesianCluster)
            {
                result = _se.Dimension.CompareTo(__seItem._se.Dimension);
                return true;
            }

            // The alphanumeric comparison uses the entity's own display name against the other
            // tree item's display name.
            result = Helper.AlphaNumComparator(_se.DisplayName, __seItem.DisplayName);
            return true;
        }
        return false;
    }

    public bool CanPaste(LCObject[] entities, bool isCopy)
    {
        if (_se == null) return false;
        // An entity inside a cluster, locked or always fixed takes no pasted children.
        if (_se.Parent is LCBaseCluster || _se.IsLocked || _se.IsAlwaysFixed) return false;
        // Pasting an entity onto itself is refused.
        if (entities.Contains(_se)) return false;
        // A move is refused if any pasted entity is already a child of this one. A copy of the
        // same entities is allowed.
        if (!isCopy && entities.Any(x => x.ParentId == _se.Id)) return false;
        return entities.All(a => a is LCSceneEntity);
    }

    public void Paste(LCObject[] entities, bool isCopy)
    {
        // This entity is the paste target, and anything that is not a scene entity is filtered
        // out.
        HistoryCommandBuilder.Current.PasteSceneEntities(_se, entities.OfType<LCSceneEntity>().ToList(), isCopy);
    }
}
