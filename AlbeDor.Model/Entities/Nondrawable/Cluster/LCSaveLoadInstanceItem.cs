/*
 * Holds a grouped instance's visibility, lock state, pivot, transforms, user scale and hierarchy
 * links as plain properties. The hierarchy is kept as ids only: the parent as SaveParentId and the
 * children as ChildrenIds, not as object references.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;

namespace AlbeDor.Model.Entities.Nondrawable.Cluster;

/// <summary>
/// Record of a grouped instance for saving and loading; the members marked with SaveLoad take part
/// in attribute-driven persistence.
/// </summary>
public class LCSaveLoadInstanceItem : LCObject, ISaveLoad
{
    /// <summary>
    /// Leaves every property at its default, with ChildrenIds null.
    /// </summary>
    public LCSaveLoadInstanceItem()
    {
        
    }

    /// <summary>
    /// Copies each argument into its property; the children array is stored by reference as given.
    /// </summary>
    public LCSaveLoadInstanceItem(
        int id, 
        string name,
        int parentId,
        int[] children, 
        bool isVisible,
        bool isLocked,
        Pivot pivot,
        Transforms transforms,
        Vector3 userScale)
    {
        Id = id;
        Name = name;

        SaveParentId = parentId;
        ChildrenIds = children;

        IsVisible = isVisible;
        IsLocked = isLocked;
        Pivot = pivot;
        Transforms = transforms;
        UserScale = userScale;
    }

    [SaveLoad]
    public bool IsLocked { get; set; }
    
    [SaveLoad]
    public bool IsVisible { get; set; }

    [SaveLoad]
    public Transforms Transforms { get; set; }

    [SaveLoad]
    public Pivot Pivot { get; set; }

    [SaveLoad]
    public Vector3 UserScale { get; set; }
    
    [SaveLoad]
    public int SaveParentId { get; set; }
    
    [SaveLoad]
    public int[] ChildrenIds { get; set; }
    
    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
    {
        
    }
    
    public void Save(string projectFolderPath)
    {
        
    }
}
