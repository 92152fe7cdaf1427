/*
 * Defines a quad that spans the whole render target, plus four concrete kinds that differ only in
 * shader id and scene object name. Each kind is created through its static Default, whose private
 * constructor passes both values to the base. The base stores the id, names the entity, fills the
 * drawing data with two triangles and shows every instance. Init repeats the build later and flags
 * the geometry dirty.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities.Utilities;

namespace AlbeDor.Engine3D.Entities.Rectangles
{
    /// <summary>
    /// Quad over the whole render target in normalised device coordinates (-1..1), drawn with the
    /// program of one screen pass (clearing, glow, outlining, shadows).
    /// </summary>
    public abstract class ScreenRectangle : Entity
    {
        private readonly ShaderId _shaderId;

        protected ScreenRectangle(ShaderId shaderId, string sceneObjectName)
        {
            // Must come before Build, which reads this field; if Build ran first, the quad would
            // be built with the enum's default shader.
            _shaderId = shaderId;
            SetSceneObjectName(sceneObjectName);
            Build();
            ShowAllInstances();
        }

        /// <summary>
        /// Rebuilds the quad and shows it.
        /// </summary>
        public void Init()
        {
            Build();
            // Without this flag, the next render copy would not ask the renderer to reload the
            // rebuilt vertices.
            EngineDrawingData.SetGeometryDirty(true);
            ShowAllInstances();
        }

        private void Build()
        {
            var vertices = new List<float>();
            var color = new Vector4(0, 0, 0, 1);
            // The two triangles share the diagonal from (-1,-1) to (1,1) and together cover the
            // whole -1..1 square; every vertex is opaque black.
            BuildPrimitives.TriangleForDefaultShader2D(vertices, new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), color);
            BuildPrimitives.TriangleForDefaultShader2D(vertices, new Vector2(-1, -1), new Vector2(1, 1), new Vector2(1, -1), color);
            EngineDrawingData.BuildTriangleListWithShader(_shaderId, vertices);
        }
    }

    public class BlackRectangle : ScreenRectangle
    {
        /// <summary>
        /// The constructor is private, so Default is the only way to create one.
        /// </summary>
        private BlackRectangle() : base(ShaderId.BlackRectangle, "BLACK_RECTANGLE") { }

        public static BlackRectangle Default() => new();
    }

    public class GlowRectangle : ScreenRectangle
    {
        private GlowRectangle() : base(ShaderId.GlowRectangle, "GLOW_RECTANGLE") { }

        public static GlowRectangle Default() => new();
    }

    public class OutliningRectangle : ScreenRectangle
    {
        private OutliningRectangle() : base(ShaderId.OutliningRectangle, "OUTLINING_RECTANGLE") { }

        public static OutliningRectangle Default() => new();
    }

    public class ShadowRectangle : ScreenRectangle
    {
        private ShadowRectangle() : base(ShaderId.ShadowRectangle, "SHADOW_RECTANGLE") { }

        public static ShadowRectangle Default() => new();
    }
}
