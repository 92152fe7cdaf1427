using System.Numerics;
using System.Text;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Core.Services.Importer;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Core.Services.Importer.Exceptions;
using AlbeDor.UI.ResourcesEmbedded;
using Xunit;

namespace AlbeDor.Tests.Importer;

/// <summary>
/// Models and drawings written here and imported through GraphicConverter, which picks the
/// converter by extension as the programs register it.
/// </summary>
public class GraphicConverterTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "imp_" + Guid.NewGuid().ToString("N"));
    private readonly GraphicConverter _converter = new GraphicConverter(new ConverterFactory());

    public GraphicConverterTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private string Write(string name, string text)
    {
        var path = Path.Combine(_dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// DXF group code/value pairs, one per line.
    /// </summary>
    private static string Dxf(string blocks, string entities)
    {
        return "0\nSECTION\n2\nBLOCKS\n" + blocks + "0\nENDSEC\n0\nSECTION\n2\nENTITIES\n" + entities + "0\nENDSEC\n0\nEOF\n";
    }

    private const string DoorBlock = "0\nBLOCK\n8\n0\n2\nDOOR\n10\n0\n20\n0\n30\n0\n" +
                                     "0\nLINE\n8\n0\n10\n0\n20\n0\n30\n0\n11\n10\n21\n0\n31\n0\n" +
                                     "0\nENDBLK\n8\n0\n";

    [Fact]
    public void ObjModel_IsImportedIntoMeshesWithVertexCounts()
    {
        Write("cube.mtl", "newmtl red\nKd 1 0 0\nNs 50\n");
        var path = Write("cube.obj", "mtllib cube.mtl\no Cube\n" +
                                     "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nv 1 0 1\nv 1 1 1\nv 0 1 1\n" +
                                     "usemtl red\nf 1 4 3 2\nf 5 6 7 8\nf 1 2 6 5\nf 2 3 7 6\nf 3 4 8 7\nf 4 1 5 8\n");

        var data = _converter.ImportFile(path);

        var mesh = Assert.Single(data.Meshes);
        var lod = Assert.Single(mesh.Lods);
        // Six quads as twelve triangles; the corners keep one vertex per face, as the faces meet at
        // right angles and their normals are not smoothed together.
        Assert.Equal(24, lod.Positions.Length);
        Assert.Equal(36, lod.Indices.Length);
        Assert.All(lod.Normals, n => Assert.Equal(1f, n.Length(), 3));
        var material = Assert.Single(data.Materials);
        Assert.Equal(new Vector4(1, 0, 0, 1), material.Diffuse);
        Assert.Equal(50f, material.Shiness);
        Assert.Equal("cube", data.RootNode.Name);
        Assert.Equal("Cube", Assert.Single(data.RootNode.Children).Name);
    }

    [Fact]
    public void DxfDrawing_IsImportedIntoOneWallMeshPerEntityType()
    {
        var path = Write("plan.dxf", Dxf(DoorBlock,
            "0\nLINE\n8\nWalls\n10\n0\n20\n0\n30\n0\n11\n100\n21\n0\n31\n0\n" +
            "0\nLWPOLYLINE\n8\n0\n90\n4\n70\n1\n10\n0\n20\n0\n10\n10\n20\n0\n10\n10\n20\n10\n10\n0\n20\n10\n" +
            "0\nCIRCLE\n8\n0\n10\n5\n20\n5\n30\n0\n40\n2\n" +
            "0\nINSERT\n8\n0\n2\nDOOR\n10\n100\n20\n50\n30\n0\n50\n90\n"));

        var data = _converter.ImportFile(path);

        // Every segment is a wall of three faces of four vertices: one line, a closed square of
        // four sides, a circle of 36 segments and the block's single line.
        Assert.Equal(new Dictionary<string, int> { ["Line"] = 12, ["LWPolyLine"] = 48, ["Circle"] = 432, ["Block"] = 12 },
            data.Meshes.ToDictionary(m => m.Name, m => m.Lods.Single().Positions.Length));
        Assert.All(data.Meshes, m => Assert.Equal(18 * m.Lods[0].Positions.Length / 12, m.Lods[0].Indices.Length));
        Assert.Equal(new[] { "Line", "LWPolyLine", "Circle", "Block" }, data.RootNode.Children.Select(x => x.Name));
    }

    [Fact]
    public void DxfBlockInsert_IsTurnedAndMovedOntoItsPosition()
    {
        var path = Write("door.dxf", Dxf(DoorBlock, "0\nINSERT\n8\n0\n2\nDOOR\n10\n100\n20\n50\n30\n0\n50\n90\n"));

        var node = Assert.Single(_converter.ImportFile(path).RootNode.Children);

        // The block's line from (0,0) to (10,0) turned by 90° and moved to (100,50) runs from
        // (100,50) to (100,60); drawing Y runs along -Z and the walls are 20 high.
        Assert.Equal(100f, node.Position.X, 3);
        Assert.Equal(10f, node.Position.Y, 3);
        Assert.Equal(-55f, node.Position.Z, 3);
    }

    [Fact]
    public void DxfPolylineBulge_IsDrawnAsAnArcOnTheCounterclockwiseSide()
    {
        var path = Write("arc.dxf", Dxf("", "0\nLWPOLYLINE\n8\n0\n90\n2\n70\n0\n10\n0\n20\n0\n42\n0.5\n10\n10\n20\n0\n"));

        var data = _converter.ImportFile(path);

        // Bulge 0.5 sweeps 4·atan(0.5) ≈ 106°: 11 of the 36 segments a full turn gets.
        // Counterclockwise from (0,0) to (10,0) it dips to (5,-2.5), which lies on the +Z side.
        Assert.Equal(11 * 12, data.Meshes.Single().Lods[0].Positions.Length);
        var position = data.RootNode.Children.Single().Position;
        Assert.Equal(5f, position.X, 2);
        Assert.InRange(position.Z, 1f, 2f);
    }

    [Fact]
    public void ObjDetailLevelNode_JoinsTheMeshOfItsBaseName()
    {
        var path = Write("chair.obj", "o Chair\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n" +
                                      "o Chair_lclod1\nv 0 0 0\nv 2 0 0\nv 0 2 0\nf 4 5 6\n");

        var data = _converter.ImportFile(path);

        var mesh = Assert.Single(data.Meshes);
        Assert.Equal("Chair", mesh.Name);
        Assert.Equal(2, mesh.Lods.Count);
        // The base geometry comes first, and the detail level's node is dropped as empty.
        Assert.Equal(1f, mesh.Lods[0].Positions.Max(p => p.X));
        Assert.Equal(2f, mesh.Lods[1].Positions.Max(p => p.X));
        Assert.Equal("Chair", Assert.Single(data.RootNode.Children).Name);
    }

    /// <summary>
    /// The luminaire windows read the built-in models from the embedded resources with the fbx hint.
    /// The lamp placeholders are one unit across on each axis, as their scale is the lamp's size.
    /// </summary>
    [Theory]
    [InlineData("CornellBox.fbx", "CornellBox:10", 2f)]
    [InlineData("custom_lamp.fbx", "lc_body:10 lc_lightmesh:2", 1f)]
    [InlineData("custom_lamp_cyl.fbx", "lc_body:46 lc_lightmesh:14", 1f)]
    public void BuiltInModelStream_IsImportedAsTriangleMeshes(string name, string trianglesPerMesh, float extent)
    {
        using var stream = ResourceHelper.GetResource(name);

        var data = _converter.ImportStream(stream, ".fbx");

        Assert.All(data.Meshes, m => Assert.Equal(PrimitiveTypes.TriangleList, m.Lods[0].PrimitiveType));
        Assert.Equal(trianglesPerMesh, string.Join(" ", data.Meshes.Select(m => $"{m.Name}:{m.Lods[0].Indices.Length / 3}")));
        var positions = data.Meshes.SelectMany(m => m.Lods[0].Positions).ToList();
        Assert.Equal(new Vector3(extent), positions.Aggregate(Vector3.Max) - positions.Aggregate(Vector3.Min));
    }

    [Fact]
    public void UnknownExtension_GivesNull()
    {
        Assert.Null(_converter.ImportFile(Write("model.xyz", "v 0 0 0\n")));
    }

    [Fact]
    public void UnreadableModelStream_GivesNull()
    {
        using var stream = new MemoryStream(Encoding.ASCII.GetBytes("Kaydara FBX Binary"));

        Assert.Null(_converter.ImportStream(stream, ".fbx"));
    }

    [Theory]
    [InlineData("model.fbx", "Kaydara FBX Binary")]
    [InlineData("drawing.dxf", "not a drawing")]
    public void UnreadableFile_RaisesImportSceneFromFileException(string name, string text)
    {
        Assert.Throws<ImportSceneFromFileException>(() => _converter.ImportFile(Write(name, text)));
    }
}
