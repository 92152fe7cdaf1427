/*
 * Carries a radial gizmo's start and sweep angles along with the position, orientation, scale and
 * symmetrical-mode values given to GizmoArgs. The parameterless constructor leaves both angles at
 * zero.
 */
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
  public class RadialGizmoArgs: GizmoArgs
  {
    public float StartAngle
    {
      get; private set;
    }

    public float SweepAngle
    {
      get; private set;
    }

    public RadialGizmoArgs()
    {
    }

    public RadialGizmoArgs(Vector3 position, Quaternion orientation, Vector3 scale, float startAngle, float sweepAngle, bool symmetricalMode) :
              base(position, orientation, scale, false, symmetricalMode)
    {
      StartAngle = startAngle;
      SweepAngle = sweepAngle;
    }
  }
}
