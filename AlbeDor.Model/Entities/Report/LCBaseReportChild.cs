/*
 * Common base for report sections: each starts visible and is linked to an owning object, whose Id
 * becomes ParentId, or 0 while no parent is set.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
namespace AlbeDor.Model.Entities.Report;

public abstract class LCBaseReportChild : LCBaseReportObject, ISaveLoad
{
    protected LCBaseReportChild() : base()
    {
        Visible = true;
    }

    public LCObject Parent { get; set; }

    public override int ParentId => Parent?.Id ?? 0;

    public void Save(string projectFolderPath) { }

    public void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath) { }
}
