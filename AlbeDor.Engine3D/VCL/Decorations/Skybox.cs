/*
 * Draws a large cube around the origin as a sky, either textured from an image file or filled with
 * a solid colour. A string argument is resolved to a texture path or a hex colour, then the cube
 * is built into a triangle list with per-vertex colour and atlas UVs for the skybox shader.
 * UpdateTexture re-resolves the string and rebuilds. UpdateOrientation only rotates the first
 * instance about the vertical axis.
 */
using System;
using System.IO;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Decorations
{
    public class Skybox : VisualComponent
    {
        private const float DefaultSize = 100000.0f;

        /// <summary>
        /// Size must be set before BuildSkyboxAt, and the texture or colour resolved before it,
        /// because the build reads both.
        /// </summary>
        public Skybox(string pathOrColor)
        {
            Size = DefaultSize;
            UpdateTextureOrColor(pathOrColor);

            SetSceneObjectName("SKYBOX");
            BuildSkyboxAt(Vector3.Zero);
        }

        public float Size { get; }
        private Vector4 Color { get; set; }
        public string Texture { get; private set; }

        public override VCLAlpha Alpha => VCLAlpha.Skybox;

        public override IEnumerable<Entity> GetItems() => [this];

        public void UpdateTexture(string pathOrColor)
        {
            UpdateTextureOrColor(pathOrColor);
            RebuildSkybox();
        }

        /// <summary>
        /// An existing file becomes the texture with white colour. Otherwise the last path segment
        /// is read as a colour only if it starts with '#'. Example: "#FF8000" gives (1, about
        /// 0.502, 0, 0), with alpha forced to 0. A null or non-'#' string, or one that fails to
        /// parse, gives an all-zero colour with no texture.
        /// </summary>
        private void UpdateTextureOrColor(string pathOrColor)
        {
            if (File.Exists(pathOrColor))
            {
                Texture = pathOrColor;
                Color = Vector4.One;
                return;
            }
            
            Texture = string.Empty;
            try
            {
                var colorName = System.IO.Path.GetFileName(pathOrColor);
                if (colorName?.StartsWith("#") != true)
                {
                    Color = Vector4.Zero;
                    return;
                }
                
                var systemColor = (System.Windows.Media.Color) ColorConverter.ConvertFromString(colorName);
                Color = new Vector4(systemColor.R / 255.0f, systemColor.G / 255.0f, systemColor.B / 255.0f, 0.0f);
            }
            catch
            {
                Color = Vector4.Zero;
            }
        }

        /// <summary>
        /// Replaces the orientation of the first instance with a rotation of yaw radians about +Y;
        /// the geometry is not rebuilt.
        /// </summary>
        public void UpdateOrientation(float yaw)
        {
            var instanceId = Instances.First().Key;
            var orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, yaw);
            UpdateInstanceOrientation(instanceId, orientation);
            OnVisualStateChanged();
        }

        public override void Update()
        {
            UpdateInternal();
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged()
        {
            UpdateInternal();
            OnViewportChanged();
        }

        private void UpdateInternal()
        {
        }

        private void RebuildSkybox()
        {
            BuildSkyboxAt(Vector3.Zero);
            OnVisualStateChanged();
        }

        private void BuildSkyboxAt(Vector3 origin)
        {
            var vertices = BuildBox(origin, Size, Color);
            EngineDrawingData.BuildTriangleListWithSkyboxShader(vertices, Texture);
            EngineDrawingData.SetGeometryDirty(true);
        }

        /// <summary>
        /// Emits 36 vertices, two triangles for each of six faces, with 10 floats each: position
        /// with w = 1, RGBA colour, and UV. That is 360 floats. With size 100000 the corners sit at
        /// ±50000 on each axis.
        /// </summary>
        private static List<float> BuildBox(System.Numerics.Vector3 origin, float size, System.Numerics.Vector4 color)
        {
            var vertices = new List<float>();

            var p = new Vector3[]
            {
                new Vector3(origin.X - size/2.0f, origin.Y - size/2.0f, origin.Z - size/2.0f), //0              4----7
                new Vector3(origin.X + size/2.0f, origin.Y - size/2.0f, origin.Z - size/2.0f), //1             /|   /|
                new Vector3(origin.X + size/2.0f, origin.Y + size/2.0f, origin.Z - size/2.0f), //2            5----6 |
                new Vector3(origin.X - size/2.0f, origin.Y + size/2.0f, origin.Z - size/2.0f), //3            | 0--|-3
                new Vector3(origin.X - size/2.0f, origin.Y - size/2.0f, origin.Z + size/2.0f), //4            |/   |/
                new Vector3(origin.X + size/2.0f, origin.Y - size/2.0f, origin.Z + size/2.0f), //5            1----2
                new Vector3(origin.X + size/2.0f, origin.Y + size/2.0f, origin.Z + size/2.0f), //6
                new Vector3(origin.X - size/2.0f, origin.Y + size/2.0f, origin.Z + size/2.0f), //7
            };

            var vertexIndexes = new int[]
            {
                // z -
                0,1,3,    3,1,2,
                // z +
                4,7,5,    5,7,6,
                // x -        
                0,3,7,    7,4,0,
                // x +
                1,5,6,    6,2,1,
                // y -
                0,5,1,    5,0,4,
                // y +
                3,2,6,    6,7,3,
            };

            // Entry i gives the UV for vertexIndexes entry i, so both arrays must stay the same
            // length and in the same face order.
            var uvIndexes = new int[]
            {
                11,10,6,    6,10,5,    // z-
                8,3,9,      9,3,4,     // z+
                7,2,3,      3,8,7,     // x-
                10,9,4,     4,5,10,    // x+ 
                12,9,13,    9,12,8,    // y-
                0,1,4,      4,3,0,     // y+
            };

            // The UVs sit near quarter steps in u and third steps in v, splitting the texture into
            // a 4 by 3 layout of face regions.
            var newUVs = new Vector2[]
            {
                new Vector2(0.251f, 0.001f),    //0
                new Vector2(0.499f, 0.001f),    //1
                new Vector2(0.001f, 0.33433333f), //2
                new Vector2(0.251f, 0.33433333f), //3
                new Vector2(0.499f, 0.33433333f), //4
                new Vector2(0.75f , 0.33433333f), //5
                new Vector2(0.999f, 0.33433333f), //6
                new Vector2(0.001f, 0.6656667f),//7
                new Vector2(0.251f, 0.6656667f),//8
                new Vector2(0.499f, 0.6656667f),//9
                new Vector2(0.75f , 0.6656667f),//10
                new Vector2(0.999f, 0.6656667f),//11
                
                new Vector2(0.251f, 0.999f),    //12
                new Vector2(0.499f, 0.999f),    //13
            };

            // Vertices are written without an index buffer, so shared corners are repeated for
            // each triangle.
            for (int i = 0; i < vertexIndexes.Count(); i++)
            {
                var v = vertexIndexes[i];
                vertices.Add(p[v].X);
                vertices.Add(p[v].Y);
                vertices.Add(p[v].Z);
                vertices.Add(1.0f);

                vertices.Add(color.X);
                vertices.Add(color.Y);
                vertices.Add(color.Z);
                vertices.Add(color.W);
                
                var uv = uvIndexes[i];
                vertices.Add(newUVs[uv].X);
                vertices.Add(newUVs[uv].Y);
            }

            return vertices;
        }
    }
}
