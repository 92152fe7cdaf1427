/*
 * Carries the start and sweep angles, in degrees, that AngleGizmo reports through
 * AngleGizmoChanged.
 */
namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class AngleGizmoChangedEventArgs: EventArgs
    {
        public float StartAngle { get; set; }
        public float SweepAngle { get; set; }

        public AngleGizmoChangedEventArgs(float startAngle, float sweepAngle) {
            StartAngle = startAngle;
            SweepAngle = sweepAngle;
        }
    }
}
