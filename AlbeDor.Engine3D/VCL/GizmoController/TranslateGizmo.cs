/*
 * Moves an object by dragging one of six handles: an arrow per local axis and a two-colored
 * triangle per coordinate plane. The constructor builds them once from static vertex generators.
 * During a drag, Recalculate projects the current and last intersection points onto the chosen
 * axis or plane, optionally snaps their difference to TranslateStep, and adds it to lastPosition
 * to set currentPosition. GetIntersectionPlane picks the plane that the pointer ray is hit against
 * for each handle. Arrow geometry is generated along +X and carried onto the other axes by
 * GetAxisTransform.
 */
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.GizmoController
{
    public class TranslateGizmo : BaseGizmo
    {
        /// <summary>
        /// Both component fields start at None, so no handle is active until one is hit.
        /// </summary>
        public TranslateGizmo() : base()
        {
            Type = CommonEntities.Enums.ManipulationTypes.Translate;

            currentIntersectedComponent = GizmoComponentEnum.None;
            currentHighlightedComponent = GizmoComponentEnum.None;

            BuildTranslateGizmo();
        }

        /// <summary>
        /// The snap size for drag offsets; zero or a negative value turns snapping off.
        /// </summary>
        public float TranslateStep { get; set; }

        public override VCLAlpha Alpha => VCLAlpha.TranslateGizmo;

        /// <summary>
        /// Axis handles project both points onto the line through origin along the local axis.
        /// Plane handles project onto the plane through origin whose normal is the remaining axis.
        /// Any other component, including None, leaves the position unchanged.
        /// </summary>
        protected override void Recalculate()
        {
            Vector3 now;
            Vector3 last;

            switch (currentIntersectedComponent)
            {
                case GizmoComponentEnum.X:

                    now = Utilities.Project(currentIntersectionPosition, origin, localXAxis);
                    last = Utilities.Project(lastIntersectionPosition, origin, localXAxis);

                    break;

                case GizmoComponentEnum.Y:

                    now = Utilities.Project(currentIntersectionPosition, origin, localYAxis);
                    last = Utilities.Project(lastIntersectionPosition, origin, localYAxis);

                    break;

                case GizmoComponentEnum.Z:

                    now = Utilities.Project(currentIntersectionPosition, origin, localZAxis);
                    last = Utilities.Project(lastIntersectionPosition, origin, localZAxis);

                    break;

                case GizmoComponentEnum.XY:

                    Plane XYPlane = Utilities.CreatePlaneFromPointAndNormal(origin, localZAxis);
                    now = Utilities.Project(currentIntersectionPosition, XYPlane);
                    last = Utilities.Project(lastIntersectionPosition, XYPlane);

                    break;

                case GizmoComponentEnum.YZ:

                    Plane YZPlane = Utilities.CreatePlaneFromPointAndNormal(origin, localXAxis);
                    now = Utilities.Project(currentIntersectionPosition, YZPlane);
                    last = Utilities.Project(lastIntersectionPosition, YZPlane);

                    break;

                case GizmoComponentEnum.XZ:

                    Plane XZPlane = Utilities.CreatePlaneFromPointAndNormal(origin, localYAxis);
                    now = Utilities.Project(currentIntersectionPosition, XZPlane);
                    last = Utilities.Project(lastIntersectionPosition, XZPlane);

                    break;

                default:
                    return;
            }
            var delta = now - last;

            // Each component is truncated toward zero to a whole number of steps. Example with
            // step 0.25: 0.37 becomes 0.25, -0.37 becomes -0.25, and 0.2 becomes 0.
            if (TranslateStep > 0)
            {
                delta = new Vector3(
                    (int)(delta.X / TranslateStep) * TranslateStep,
                    (int)(delta.Y / TranslateStep) * TranslateStep,
                    (int)(delta.Z / TranslateStep) * TranslateStep
                );
            }

            // The offset since lastIntersectionPosition is added to lastPosition rather than to
            // currentPosition, so it does not accumulate across calls. A result that is less than
            // one step from the current position on every axis is ignored. With TranslateStep 0
            // that test can never pass, so every change applies.
            var calc = lastPosition + delta;
            var deltaCalc = calc - currentPosition;
            if (Math.Abs(deltaCalc.X) < TranslateStep &&
                Math.Abs(deltaCalc.Y) < TranslateStep &&
                Math.Abs(deltaCalc.Z) < TranslateStep)
            { return; }

            currentPosition = calc;
            changed = true;
        }

        /// <summary>
        /// Arrow handles use a plane that contains their axis. They switch to the second candidate
        /// normal when the view lies within 30 degrees of the first plane (absolute cosine below
        /// 0.5). Plane handles always use their own plane through the hit point.
        /// </summary>
        protected override Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
        {
            var viewDir = Vector3.Normalize(pointInPlane - eyePos);

            switch (intersectedComponent)
            {
                case GizmoComponentEnum.X:
                    var axis1 = localZAxis;
                    var axis2 = localYAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis1)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis2);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis1);
                case GizmoComponentEnum.Y:
                    var axis3 = localZAxis;
                    var axis4 = localXAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis3)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis4);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis3);
                case GizmoComponentEnum.Z:
                    var axis5 = localYAxis;
                    var axis6 = localXAxis;
                    if (MathF.Abs(Vector3.Dot(viewDir, axis5)) < 0.5f)
                    {
                        return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis6);
                    }
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, axis5);
                case GizmoComponentEnum.XY:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localZAxis);
                case GizmoComponentEnum.YZ:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localXAxis);
                case GizmoComponentEnum.XZ:
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, localYAxis);
                default:
                    throw new Exception("Unknown gizmo component provided!");
            }
        }

        private void BuildTranslateGizmo()
        {
            BuildGizmoComponent(GizmoComponentEnum.X, GizmoArrow3D(Direction.X, GizmoSettings.X3DGizmoAxisColorNoAlpha));
            BuildGizmoComponent(GizmoComponentEnum.Y, GizmoArrow3D(Direction.Y, GizmoSettings.Y3DGizmoAxisColorNoAlpha));
            BuildGizmoComponent(GizmoComponentEnum.Z, GizmoArrow3D(Direction.Z, GizmoSettings.Z3DGizmoAxisColorNoAlpha));
            BuildGizmoComponent(GizmoComponentEnum.XY, GizmoPlane3D(CoordinatePlane.Xy, GizmoSettings.X3DGizmoAxisColor));
            BuildGizmoComponent(GizmoComponentEnum.XZ, GizmoPlane3D(CoordinatePlane.Xz, GizmoSettings.X3DGizmoAxisColor));
            BuildGizmoComponent(GizmoComponentEnum.YZ, GizmoPlane3D(CoordinatePlane.Yz, GizmoSettings.X3DGizmoAxisColor));
            SetTransparent(true);
        }

        #region Gizmo 3D

        /// <summary>
        /// Arrow dimensions in gizmo units: FullLength 2, ArrowLength about 0.333, BaseLength about
        /// 1.667, BaseRadius about 0.0333, and ArrowRadius about 0.111.
        /// </summary>
        public const float StartX = 0.0f;
        public const float FullLength = 2.0f;
        public const float ArrowLength = FullLength / 6.0f;
        public const float BaseLength = FullLength - ArrowLength;
        public const float BaseRadius = ArrowLength / 10.0f;
        public const float ArrowRadius = ArrowLength / 3.0f;

        /// <summary>
        /// The triangle calls in GizmoArrow3D index exactly four ring vertices, so the head matches
        /// this value only when it is 4.
        /// </summary>
        public static int NumberOfSubdivisions = 4;
        internal static List<float> GizmoArrow3D(Direction direction, Vector4 color)
        {
            // The shaft comes from GizmoBase, and the head is appended to the same list.
            var arrow = GizmoBase(direction, color);

            // With 4 subdivisions the step is 90 degrees, which gives a four-sided pyramid head.
            float addedAngle = LCMath.ToRadians(360f / NumberOfSubdivisions);

            var transform = GetAxisTransform(direction);

            var axis = Vector3.UnitX;

            var verticesList = new List<Vector3>();

            //Add arrow end point
            verticesList.Add(new Vector3(StartX + FullLength, 0, 0));

            // The base ring of the head sits at x = BaseLength (about 1.667) with radius
            // ArrowRadius (about 0.111), rotated about X. Vertex 0 is the tip at x = 2.
            var arrowBaseStart = new Vector3(BaseLength, ArrowRadius, 0);

            for (int i = 0; i < NumberOfSubdivisions; ++i)
            {
                var rotation = Matrix4x4.CreateFromAxisAngle(axis, i * addedAngle);
                verticesList.Add(Vector3.Transform(arrowBaseStart, rotation));
            }

            for (int i = 0; i < verticesList.Count; i++)
            {
                verticesList[i] = Vector3.Transform(verticesList[i], transform);
            }

            // color is a struct copy, so forcing full alpha here leaves the caller's value
            // untouched.
            color.W = 1;

            // Four side faces, each joining the tip to two neighboring ring vertices, with the
            // last face wrapping from vertex 4 back to 1.
            BuildPrimitives.TriangleForGizmoShader(arrow, verticesList[0], verticesList[1], verticesList[2], color);
            BuildPrimitives.TriangleForGizmoShader(arrow, verticesList[0], verticesList[2], verticesList[3], color);
            BuildPrimitives.TriangleForGizmoShader(arrow, verticesList[0], verticesList[3], verticesList[4], color);
            BuildPrimitives.TriangleForGizmoShader(arrow, verticesList[0], verticesList[4], verticesList[1], color);

            return arrow;
        }

        /// <summary>
        /// Builds two tubes along +X, each with NumberOfSubdivisions sides: an opaque thin shaft
        /// and a wider tube with alpha 0. Each ring is made once at the start of its tube, copied
        /// shifted along X for the end, and then mapped to the requested axis.
        /// </summary>
        internal static List<float> GizmoBase(Direction direction, Vector4 color)
        {
            var arrowBase = new List<float>();

            var verticesFar = new List<Vector3>();
            var verticesNear = new List<Vector3>();

            float addedAngle = LCMath.ToRadians(360f / NumberOfSubdivisions);

            var axis = Vector3.UnitX;
            // The thin tube has radius BaseRadius (about 0.0333) and runs from x 0 to BaseLength
            // (about 1.667). The wide tube has radius twice ArrowRadius (about 0.222) and runs
            // from x about 0.833 to 0.833 + 0.833 + 0.333 = 2, the tip.
            var nearTester = new Vector3(StartX, BaseRadius, 0);
            var farTester = new Vector3(BaseLength / 2, ArrowRadius * 2, 0);

            for (int i = 0; i < NumberOfSubdivisions; i++)
            {
                var rotation = Matrix4x4.CreateFromAxisAngle(axis, i * addedAngle);
                var rotated = Vector3.Transform(nearTester, rotation);
                verticesNear.Add(new Vector3(rotated.X, rotated.Y, rotated.Z));
                var rotatedFar = Vector3.Transform(farTester, rotation);
                verticesFar.Add(new Vector3(rotatedFar.X, rotatedFar.Y, rotatedFar.Z));
            }

            //second half
            for (int i = 0; i < NumberOfSubdivisions; i++)
            {
                // Entries i + NumberOfSubdivisions form the end ring, so entries i and i +
                // NumberOfSubdivisions bound one lengthwise edge of the tube.
                verticesNear.Add(new Vector3(verticesNear[i].X + BaseLength, verticesNear[i].Y, verticesNear[i].Z));
                verticesFar.Add(new Vector3(verticesFar[i].X + BaseLength / 2 + ArrowLength, verticesFar[i].Y, verticesFar[i].Z));
            }


            //Transform along axis
            var transform = GetAxisTransform(direction);

            for (int i = 0; i < verticesNear.Count; i++)
            {
                // Vector4.Transform of a Vector3 uses w = 1, so any translation in the transform
                // is applied.
                var transformed = Vector4.Transform(verticesNear[i], transform);
                verticesNear[i] = new Vector3(transformed.X, transformed.Y, transformed.Z);

                var transformedFar = Vector4.Transform(verticesFar[i], transform);
                verticesFar[i] = new Vector3(transformedFar.X, transformedFar.Y, transformedFar.Z);
            }

            // Each side face is two triangles between neighboring edges, and nextID wraps the last
            // edge back to the first.
            for (int i = 0; i < NumberOfSubdivisions; i++)
            {
                color.W = 1;

                int nextID = (i + 1) % NumberOfSubdivisions;

                var a = verticesNear[i];
                var b = verticesNear[nextID];
                var c = verticesNear[i + NumberOfSubdivisions];

                BuildPrimitives.TriangleForGizmoShader(arrowBase, a, b, c, color);

                a = verticesNear[nextID + NumberOfSubdivisions];
                b = verticesNear[i + NumberOfSubdivisions];
                c = verticesNear[nextID];

                BuildPrimitives.TriangleForGizmoShader(arrowBase, a, b, c, color);

                // The wide tube's faces get alpha 0; the next pass of the loop restores 1 for the
                // thin tube.
                color.W = 0;

                a = verticesFar[i];
                b = verticesFar[nextID];
                c = verticesFar[i + NumberOfSubdivisions];

                BuildPrimitives.TriangleForGizmoShader(arrowBase, a, b, c, color);

                a = verticesFar[nextID + NumberOfSubdivisions];
                b = verticesFar[i + NumberOfSubdivisions];
                c = verticesFar[nextID];

                BuildPrimitives.TriangleForGizmoShader(arrowBase, a, b, c, color);
            }

            return arrowBase;
        }

        /// <summary>
        /// Builds a right triangle whose legs, each of length len (about 0.833), run along the
        /// plane's two axes. p2 is the midpoint of the hypotenuse, so the line from origin to p2
        /// splits the triangle into two halves. Each half takes the GizmoSettings color of the axis
        /// along its leg, and XY is the case used when no switch branch matches.
        /// </summary>
        internal static List<float> GizmoPlane3D(CoordinatePlane coordinatePlane, Vector4 color)
        {
                var plane = new List<float>();

                var len = TranslateGizmo.BaseLength / 2.0f;
                var len2 = len / 2.0f;

                var origin = new Vector3(StartX, StartX, StartX);
                var p1 = new Vector3(len, 0, 0);
                var p2 = new Vector3(len2, len2, 0);
                var p3 = new Vector3(0, len, 0);
                var color1 = GizmoSettings.X3DGizmoAxisColor;
                var color2 = GizmoSettings.Y3DGizmoAxisColor;

                switch (coordinatePlane)
                {
                    case CoordinatePlane.Xz:
                        p1 = new Vector3(len, 0, 0);
                        p2 = new Vector3(len2, 0, len2);
                        p3 = new Vector3(0, 0, len);
                        color2 = GizmoSettings.Z3DGizmoAxisColor;
                        break;

                    case CoordinatePlane.Yz:
                        p1 = new Vector3(0, len, 0);
                        p2 = new Vector3(0, len2, len2);
                        p3 = new Vector3(0, 0, len);
                        color1 = GizmoSettings.Y3DGizmoAxisColor;
                        color2 = GizmoSettings.Z3DGizmoAxisColor;
                        break;
                }

                BuildPrimitives.TriangleForGizmoShader(plane, origin, p1, p2, color1);
                BuildPrimitives.TriangleForGizmoShader(plane, origin, p3, p2, color2);

                return plane;
            }
        #endregion
    }

}
