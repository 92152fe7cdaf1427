/*
 * Plain data holder for one manipulation step. It carries the manipulation type, the gizmo
 * transform at start, before and after the step, two int-keyed dictionaries of starting
 * transforms, the selection pivot, and start and sweep angles that default to zero.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Interfaces;

namespace AlbeDor.Model.Tools
{
  public class ManipulationArgs
  {
    public ManipulationTypes ManipulationType { get; set; }
    public Transforms GizmoNewValue { get; set; }
    public Transforms GizmoPreviousValue { get; set; }
    public Transforms InitGizmoValue { get; set; }
    public Dictionary<int, Transforms> LcObjectInitValues { get; set; }
    public Dictionary<int, Transforms> LcObjectInitCenter { get; set; }
    public Pivot SelectionPivot { get; set; }

    public float StartAngle { get; set; } = 0;
    public float SweepAngle { get; set; } = 0;
  }


}
