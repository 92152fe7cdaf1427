/*
 * Draws a set of coloured 3D line segments as one line-list entity for debugging. Each segment
 * becomes line primitives in a flat float buffer built through the decor shader path. Update
 * rebuilds that buffer and flags the geometry as changed. Show and Hide toggle the entity's first
 * instance.
 */
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities.Cache;

namespace AlbeDor.Engine3D.VCL.Auxiliary
{
    public class DebugLines : Entity
    {
        public DebugLines(List<Line> lines)
        {
            BuildLines(lines);
        }

        public List<Line> Lines { get; private set; }

        /// <summary>
        /// Returns only this entity, so the lines are shown and hidden as one item.
        /// </summary>
        public List<Entity> GetItems() => [this];

        public void Update(List<Line> lines)
        {
            BuildLines(lines);
            // Only Update sets the geometry dirty flag; the constructor's initial build does not.
            EngineDrawingData.SetGeometryDirty(true);
        }

        private void BuildLines(List<Line> lines)
        {
            Lines = lines;

            var vertices = Lines3D(lines);
            
            EngineDrawingData.BuildLineListWithDecorShader(vertices);
        }
        
        private static List<float> Lines3D(List<Line> lines)
        {
            var vertices = new List<float>();
            foreach (var line in lines)
            {
                BuildPrimitives.Line(vertices, line.Start, line.End, line.Color);
            }

            return vertices;
        }

        public void Show()
        {
            // Acts on the first instance only; Enumerable.First throws if the entity has no
            // instances.
            var instanceId = Instances.First().Key;
            ShowInstance(instanceId);
        }

        public void Hide()
        {
            var instanceId = Instances.First().Key;
            HideInstance(instanceId);
        }
    }

    public class Line
    {
        public Line(Vector3 start, Vector3 end, Vector4 color)
        {
            Start = start;
            End = end;
            Color = color;
        }

        public Vector3 Start { get; private set; }
        public Vector3 End { get; private set; }
        public Vector4 Color { get; private set; }
    }
}
