/*
 * Builds a solid three-color axis gizmo as a triangle list and passes it to the entity's drawing
 * data. Each axis is a cylinder shaft with a cone tip. The mesh is generated along +X, then
 * rotated onto Y or Z, scaled and translated by one combined matrix. The constructors build it
 * once at the world origin with unit scale. Update and viewport changes rebuild it one unit along
 * the pick ray through a point near a corner of the viewport, with a fixed scale in 3D and the
 * viewport's screen scale in 2D, and every rebuild marks the geometry dirty.
 */
using System.Numerics;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.Entities.Utilities;
using static AlbeDor.Engine3D.Entities.Utilities.BuildPrimitives;
using System;
using System.Collections.Generic;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Axes3D : VisualComponent
    {
        public Axes3D()
        {
            SetSceneObjectName("AXES3D");
            BuildAxes();
        }

        /// <summary>
        /// Field initializers supply the defaults first, and this constructor then overwrites all
        /// seven readonly fields. BuildAxes must stay last, because GenerateOneAxis reads the sizes
        /// and BuildAxesPrimitiveVertexBuffer reads the colors.
        /// </summary>
        public Axes3D(float baseLength, float baseDiameter, float arrowLength, float arrowDiameter,
            Vector4 colorX, Vector4 colorY, Vector4 colorZ)
        {
            SetSceneObjectName("AXES3D");
            this.baseLength = baseLength;
            this.baseDiameter = baseDiameter;
            this.arrowLength = arrowLength;
            this.arrowDiameter = arrowDiameter;
            this.colorX = colorX;
            this.colorY = colorY;
            this.colorZ = colorZ;
            BuildAxes();
        }

        public override VCLAlpha Alpha => VCLAlpha.Axes3D;

        /// <summary>
        /// The component is its own single drawable item.
        /// </summary>
        public override IEnumerable<Entity> GetItems()
        {
            return new List<Entity>() { this };
        }

        public override void SetParameters(VisualComponentArgs vcArgs) { }

        /// <summary>
        /// Unlike the constructors, this path places the gizmo from the current Viewport, so
        /// Viewport must be set before it runs.
        /// </summary>
        public override void Update()
        {
            UpdateAxes();
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged()
        {
            UpdateAxes();
            OnViewportChanged();
        }

        private void BuildAxes()
        {
            // Initial placement needs no viewport. With zero origin and unit scale, the arrows
            // keep their raw lengths: with the defaults, a 1.25 shaft plus a 0.75 tip.
            BuildAxesAt(Vector3.Zero, Vector3.One);
            EngineDrawingData.SetGeometryDirty(true);
        }

        private void UpdateAxes()
        {
            // Calculate where to put the axes.
            var origin = CalculateOrigin();
            var scale = CalculateScale(origin);

            BuildAxesAt(origin, scale);
            EngineDrawingData.SetGeometryDirty(true);
        }

        private Vector3 CalculateOrigin()
        {
            // Worked example: an 800x600 viewport with origin (0,0) gives an offset of 80, so the
            // pick point is (80, 520). That is one tenth of the larger side in from the left edge
            // and in from origin.Y + height.
            float axesOffset = Math.Max(Viewport.GetSize().X, Viewport.GetSize().Y) / 10f;
            float xPos = Viewport.GetOrigin().X + axesOffset;
            float yPos = Viewport.GetOrigin().Y + Viewport.GetSize().Y - axesOffset;

            // Cast a ray.
            Mathematics.Ray ray = Viewport.GetPickRay(new Vector2(xPos, yPos));

            // Calculate position for axes component.
            const float DistanceFromCamera = 1f;
            // The gizmo sits one world unit along the ray from its start, so it lies on the line
            // through the chosen pixel.
            return ray.Position + DistanceFromCamera * ray.Direction;
        }

        private const float Local3DScale = 0.045f;
        private const float Local2DScale = 1f;

        /// <summary>
        /// In 3D the distance from the ray start is always one unit, so a constant 0.045 is used.
        /// In 2D the scale comes from the viewport at the computed origin.
        /// </summary>
        private Vector3 CalculateScale(Vector3 origin)
        {
            if (!Viewport.Is2DMode())
            {
                return new Vector3(Local3DScale);
            }
            else // Keep Axes in constant size.
            {
                return new Vector3(Viewport.GetScreenScale(origin));
            }
        }

        private void BuildAxesAt(Vector3 origin, Vector3 scale)
        {
            List<float> vertexData = BuildAxesPrimitiveVertexBuffer(origin, scale);
            // All three axes go to the drawing data in a single buffer.
            EngineDrawingData.BuildTriangleListWithGizmoShader(vertexData);
        }

        private List<float> BuildAxesPrimitiveVertexBuffer(Vector3 origin, Vector3 scale)
        {
            var vertexBuffer = new List<float>();
            BuildAxis(vertexBuffer, origin, scale, Mathematics.Direction.X, colorX);
            BuildAxis(vertexBuffer, origin, scale, Mathematics.Direction.Y, colorY);
            BuildAxis(vertexBuffer, origin, scale, Mathematics.Direction.Z, colorZ);
            return vertexBuffer;
        }

        private void BuildAxis(List<float> vertexBuffer, Vector3 origin, Vector3 scale, Mathematics.Direction direction,
            Vector4 color, int numberOfSubdivisions = 10)
        {
            var scaleMatrix = Matrix4x4.CreateScale(scale);
            var translationMatrix = Matrix4x4.CreateTranslation(origin);
            Matrix4x4 rotationMatrix = Matrix4x4.Identity;

            // The mesh is always generated along +X. A quarter turn about Z carries it onto +Y,
            // and a negative quarter turn about Y carries it onto +Z.
            switch (direction)
            {
                case Mathematics.Direction.X:
                    break;
                case Mathematics.Direction.Y:
                    rotationMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, Mathematics.LCMath.HalfPi);
                    break;
                case Mathematics.Direction.Z:
                    rotationMatrix = Matrix4x4.CreateFromAxisAngle(Vector3.UnitY, -Mathematics.LCMath.HalfPi);
                    break;
                case Mathematics.Direction.MinusY:
                    break;
                case Mathematics.Direction.MinusX:
                    break;
                case Mathematics.Direction.MinusZ:
                    break;
                default:
                    break;
            }

            // System.Numerics transforms row vectors, so this product applies scale first, then
            // rotation, then translation.
            var transformationMatrix = scaleMatrix * rotationMatrix * translationMatrix;
            GenerateOneAxis(vertexBuffer, transformationMatrix, color, numberOfSubdivisions);
        }

        /// <summary>
        /// Vertex layout for n subdivisions: 0..n-1 is the shaft start ring of radius
        /// baseDiameter/2 around X, and n..2n-1 is the same ring moved baseLength along X. 2n..3n-1
        /// is the tip ring of radius arrowDiameter/2 at x = baseLength. Then come the peak, the
        /// tip-base center and the shaft-start center, for 3n+3 vertices (33 when n is 10). All
        /// index arithmetic below depends on this order.
        /// </summary>
        private void GenerateOneAxis(List<float> vertexBuffer, Matrix4x4 transformation, Vector4 color, int numberOfSubdivisions = 10)
        {
            var vertices = new List<Vector3>();
            // With the default 10 subdivisions, ring points are 36 degrees apart, converted to
            // radians for CreateFromAxisAngle.
            float angle = Mathematics.LCMath.ToRadians(360f / numberOfSubdivisions);

            float baseLinearIntercept = baseDiameter / 2;
            float arrowLinearIntercept = arrowDiameter / 2;

            var point = new Vector3(0, baseLinearIntercept, 0);
            var rotationAxis = Vector3.UnitX;

            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                Matrix4x4 rotation = Matrix4x4.CreateFromAxisAngle(rotationAxis, i * angle);
                vertices.Add(Vector3.Transform(point, rotation));
            }

            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                // Copying the start ring shifted by baseLength, instead of rotating again, gives
                // the far ring the same angular positions, so each side quad has matching corners.
                vertices.Add(new Vector3(vertices[i].X + baseLength, vertices[i].Y, vertices[i].Z));
            }

            point = new Vector3(baseLength, arrowLinearIntercept, 0);

            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                Matrix4x4 rotation = Matrix4x4.CreateFromAxisAngle(rotationAxis, i * angle);
                vertices.Add(Vector3.Transform(point, rotation));
            }

            vertices.Add(new Vector3(baseLength + arrowLength, 0, 0)); // peak
            vertices.Add(new Vector3(baseLength, 0, 0)); // minimum vertex index of cone base plate 
            vertices.Add(new Vector3(0, 0, 0)); // minimum vertex index of cylinder base plate

            // Points are built in local axis space and then transformed together, so every index
            // lookup below reads final positions.
            for (int i = 0; i < vertices.Count; i++)
            {
                vertices[i] = Vector3.Transform(vertices[i], transformation);
            }

            // 1.Cylinder

            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                // The modulo wraps the last segment back to vertex 0 and closes the tube. For
                // example, with n = 10, i = 9 pairs with index 0.
                int nextIndex = (i + 1) % numberOfSubdivisions;

                // Two triangles per segment cover the quad between ring vertices i and i+1 and
                // their far copies at i+n and i+n+1.
                var a = vertices[i + numberOfSubdivisions];
                var b = vertices[nextIndex];
                var c = vertices[i];
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);

                a = vertices[nextIndex];
                b = vertices[i + numberOfSubdivisions];
                c = vertices[nextIndex + numberOfSubdivisions];
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);
            }

            // Draw top and bottom of cylinder
            var center = vertices[vertices.Count - 1];

            // The last vertex is the shaft-start center, so this fan closes the start ring into a
            // disc.
            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                int nextIndex = (i + 1) % numberOfSubdivisions;
                var a = vertices[i];
                var b = vertices[nextIndex];
                var c = center;
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);
            }

            center = vertices[vertices.Count - 2];
            // Count-2 is the center at x = baseLength; fanned with the far shaft ring, it closes
            // the shaft's other end.
            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                int nextIndex = (i + 1) % numberOfSubdivisions;

                var a = vertices[nextIndex + numberOfSubdivisions];
                var b = vertices[i + numberOfSubdivisions];
                var c = center;
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);
            }

            // 2.Cone

            center = vertices[vertices.Count - 2];
            // The same center is fanned with the tip ring at 2n..3n-1 to form the cone's base
            // disc.
            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                int nextIndex = (i + 1) % numberOfSubdivisions;

                var a = vertices[nextIndex + (2 * numberOfSubdivisions)];
                var b = vertices[i + (2 * numberOfSubdivisions)];
                var c = center;
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);
            }

            center = vertices[vertices.Count - 3];
            // Count-3 is the peak, so this fan forms the cone's sloped side. The total is 2n side
            // triangles plus four fans of n, which is 6n per axis, or 60 with the default n.
            for (int i = 0; i < numberOfSubdivisions; i++)
            {
                int nextIndex = (i + 1) % numberOfSubdivisions;

                var a = vertices[nextIndex + (2 * numberOfSubdivisions)];
                var b = vertices[i + (2 * numberOfSubdivisions)];
                var c = center;
                BuildPrimitives.TriangleForGizmoShader(vertexBuffer, a, b, c, color);
            }
        }

        private const float DistanceScale = 0.075f;
        private const float Epsilon = 0.000001f;
        public const float DefaultBaseLength = 1.25f;
        public const float DefaultBaseDiameter = 0.1f;
        public const float DefaultArrowLength = 0.75f;
        public const float DefaultArrowDiameter = 0.2f;
        private const float LocalZPosition = 1f;

        private readonly float baseLength = DefaultBaseLength;
        private readonly float baseDiameter = DefaultBaseDiameter;
        private readonly float arrowLength = DefaultArrowLength;
        private readonly float arrowDiameter = DefaultArrowDiameter;
        /// <summary>
        /// Colors come from ColorSettings unless the full constructor replaces them.
        /// </summary>
        private readonly Vector4 colorX = ColorSettings.X3DAxisColor;
        private readonly Vector4 colorY = ColorSettings.Y3DAxisColor;
        private readonly Vector4 colorZ = ColorSettings.Z3DAxisColor;
    }
}
