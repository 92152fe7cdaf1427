using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Selection;

/// <summary>
/// Box around an object: its corners, its edges or its filled faces, and for GridFace the edges
/// with a grid of GridWidth by GridHeight cells on one face. The box is built in its own frame
/// with the transform's scale as its size, and placed by the transform's position and
/// orientation. Faces follow the axes as the box areas do: Left and Right on Z, Front and Back
/// on Y, Bottom and Top on X.
/// </summary>
public class BaseVisualBox : VisualComponent
{
    /// <summary>
    /// Corner marks run a quarter of each edge.
    /// </summary>
    private const float CornerLength = 0.25f;

    private VisualBoxArgs _args;

    public BaseVisualBox()
    {
        SetSceneObjectName("BASE_VISUAL_BOX");
        _args = new VisualBoxArgs(Transforms.Identity(), VisualBoxType.Lines, Vector4.One, FaceTypes.None, 0, 0);
        Build();
    }

    public override VCLAlpha Alpha => VCLAlpha.BaseVisualBox;

    public override IEnumerable<Entity> GetItems() => [this];

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        if (vcArgs is not VisualBoxArgs boxArgs)
        {
            return;
        }

        _args = boxArgs;
        Build();
        Update();
    }

    public override void Update()
    {
        OnVisualStateChanged();
    }

    protected override void UpdateByViewportChanged()
    {
        OnViewportChanged();
    }

    /// <summary>
    /// Faces whose outward normal points against the look vector, so the camera sees them.
    /// </summary>
    public List<FaceTypes> GetVisibleFaces(Vector3 cameraLookVector)
    {
        var visibleFaces = new List<FaceTypes>();
        foreach (var (face, normal) in FaceNormals)
        {
            var worldNormal = Vector3.Transform(normal, _args.Transform.Orientation);
            if (Vector3.Dot(worldNormal, cameraLookVector) < 0)
            {
                visibleFaces.Add(face);
            }
        }

        return visibleFaces;
    }

    private static readonly (FaceTypes Face, Vector3 Normal)[] FaceNormals =
    [
        (FaceTypes.Left, -Vector3.UnitZ), (FaceTypes.Right, Vector3.UnitZ),
        (FaceTypes.Front, -Vector3.UnitY), (FaceTypes.Back, Vector3.UnitY),
        (FaceTypes.Bottom, -Vector3.UnitX), (FaceTypes.Top, Vector3.UnitX)
    ];

    private void Build()
    {
        var half = _args.Transform.Scale / 2;
        // Corner i has bit 0 for +X, bit 1 for +Y and bit 2 for +Z.
        var corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            corners[i] = new Vector3((i & 1) == 0 ? -half.X : half.X, (i & 2) == 0 ? -half.Y : half.Y, (i & 4) == 0 ? -half.Z : half.Z);
        }

        var color = _args.Color;
        var vertices = new List<float>();
        if (_args.BoxType == VisualBoxType.Filled)
        {
            foreach (var (face, normal) in FaceNormals)
            {
                var quad = GetFaceCorners(corners, normal);
                BuildPrimitives.TriangleForGizmoShader(vertices, quad[0], quad[1], quad[2], color);
                BuildPrimitives.TriangleForGizmoShader(vertices, quad[0], quad[2], quad[3], color);
            }

            EngineDrawingData.BuildTriangleListWithGizmoShader(vertices);
        }
        else
        {
            // The 12 edges join corners that differ in one bit.
            for (int i = 0; i < 8; i++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((i & bit) != 0) continue;
                    var start = corners[i];
                    var end = corners[i | bit];
                    if (_args.BoxType == VisualBoxType.Corners)
                    {
                        BuildPrimitives.Line(vertices, start, Vector3.Lerp(start, end, CornerLength), color);
                        BuildPrimitives.Line(vertices, end, Vector3.Lerp(end, start, CornerLength), color);
                    }
                    else
                    {
                        BuildPrimitives.Line(vertices, start, end, color);
                    }
                }
            }

            if (_args.BoxType == VisualBoxType.GridFace)
            {
                BuildGrid(vertices, corners, color);
            }

            EngineDrawingData.BuildLineListWithDecorShader(vertices);
        }

        EngineDrawingData.SetGeometryDirty(true);

        foreach (var instanceId in Instances.Keys)
        {
            UpdateInstancePosition(instanceId, _args.Transform.Position);
            UpdateInstanceOrientation(instanceId, _args.Transform.Orientation);
        }
    }

    /// <summary>
    /// Grid lines across the chosen face: GridWidth cells along its first edge, GridHeight along
    /// its second.
    /// </summary>
    private void BuildGrid(List<float> vertices, Vector3[] corners, Vector4 color)
    {
        var normal = Array.Find(FaceNormals, f => f.Face == _args.Face).Normal;
        if (normal == Vector3.Zero || _args.GridWidth <= 0 || _args.GridHeight <= 0)
        {
            return;
        }

        var quad = GetFaceCorners(corners, normal);
        for (int i = 1; i < _args.GridWidth; i++)
        {
            var t = (float)i / _args.GridWidth;
            BuildPrimitives.Line(vertices, Vector3.Lerp(quad[0], quad[1], t), Vector3.Lerp(quad[3], quad[2], t), color);
        }

        for (int j = 1; j < _args.GridHeight; j++)
        {
            var t = (float)j / _args.GridHeight;
            BuildPrimitives.Line(vertices, Vector3.Lerp(quad[0], quad[3], t), Vector3.Lerp(quad[1], quad[2], t), color);
        }
    }

    /// <summary>
    /// The four corners of the face with the given outward normal, in order around it.
    /// </summary>
    private static Vector3[] GetFaceCorners(Vector3[] corners, Vector3 normal)
    {
        var axis = normal.X != 0 ? 1 : normal.Y != 0 ? 2 : 4;
        var side = normal.X + normal.Y + normal.Z > 0 ? axis : 0;
        var others = new List<int>();
        for (int bit = 1; bit < 8; bit <<= 1)
        {
            if (bit != axis) others.Add(bit);
        }

        return
        [
            corners[side],
            corners[side | others[0]],
            corners[side | others[0] | others[1]],
            corners[side | others[1]]
        ];
    }
}
