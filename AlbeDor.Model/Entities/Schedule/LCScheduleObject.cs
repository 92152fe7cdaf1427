/*
 * Base for schedule entities whose ParentId is the stored SaveParentId value.
 */
using AlbeDor.CommonEntities.Attributes;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Schedule;

public class LCScheduleObject : LCObject
{
    [SaveLoad]
    /// <summary> 元素父级Id </summary>
    public int SaveParentId { get; set; }
    public override int ParentId => SaveParentId;
}
