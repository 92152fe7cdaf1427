/*
 * A rotate gizmo with only the Y ring, with Y preset as both the intersected and the highlighted
 * component; releasing the left button also clears the pick state.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Mathematics;
using System.Numerics;
using static AlbeDor.Engine3D.VCL.GizmoController.GizmoComponentEnum;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class AttachRotateGizmo : RotateGizmo
    {
        public override VCLAlpha Alpha => VCLAlpha.AttachRotateGizmo;

        public AttachRotateGizmo()
        {
            currentIntersectedComponent = Y;
            currentHighlightedComponent = Y;
        }

        protected override void BuildRotateGizmo()
        {
            BuildGizmoComponent(GizmoComponentEnum.Y, GizmoRing3D(Direction.Y, GizmoSettings.Y3DGizmoAxisColorNoAlpha));
            SetTransparent(true);
        }

        void ResetState()
        {
            IsObjectPicked = false;
            // After the first release the intersected component is None, not the Y set in the
            // constructor.
            currentIntersectedComponent = None;
        }

        protected override void OnLeftBtnUp(InputEventsArgs args)
        {
            base.OnLeftBtnUp(args);
            // Runs after the base handler, which therefore still sees the drag's picked state and
            // component.
            ResetState();
        }

    }
}
