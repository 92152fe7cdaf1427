/*
 * Round-trips meshes and materials through SaveLoadMeshService in a temporary project folder that
 * each test instance gets for itself. Each test builds its data, saves it, loads it back and
 * compares it field by field. Meshes are matched by Id, never by position in the result.
 * LoadMeshes reports trouble through its out flag and still returns whatever it could read.
 * Dispose removes the folder afterwards.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Global;
using Xunit;

namespace AlbeDor.Tests.DrawingDataCache;

public class SaveLoadMeshServiceTests : IDisposable
{
    /// <summary>
    /// A fresh GUID in "N" form (32 hex digits, no dashes) per instance, and xUnit makes a new
    /// instance for each test, so no two tests share a project folder.
    /// </summary>
    private readonly string _project = Path.Combine(Path.GetTempPath(), "albedor-meshes-" + Guid.NewGuid().ToString("N"));
    private readonly SaveLoadMeshService _service = new(new VersionControlManager());

    /// <summary>
    /// Removes the whole project tree recursively; the Exists check covers a test that stopped
    /// before anything was written.
    /// </summary>
    public void Dispose()
    {
        if (Directory.Exists(_project))
        {
            Directory.Delete(_project, true);
        }
    }

    /// <summary>
    /// Two LODs: a full one with four vertices, per-vertex normals and colours and two triangles,
    /// and a reduced one with only the first three positions and one triangle, built without
    /// normals or colours. The offset shifts every position along X, so offset 5 gives (5,0,0),
    /// (6,0,0), (5,1,0), (5,0,1), and the meshes differ in geometry and bounds.
    /// </summary>
    private static LCMesh CreateMesh(string name, float offset)
    {
        var positions = new[] { new Vector3(offset, 0, 0), new Vector3(offset + 1, 0, 0), new Vector3(offset, 1, 0), new Vector3(offset, 0, 1) };
        // One normal and one colour per position, so these arrays match the positions array in
        // length.
        var normals = positions.Select(x => Vector3.UnitZ).ToArray();
        var colors = positions.Select(x => new Vector4(1, 0.5f, 0.25f, 1)).ToArray();
        var mesh = new LCMesh(name);
        mesh.AddLod(new LCMeshLod(positions, colors, normals, indices: new[] { 0, 1, 2, 0, 2, 3 }, primitiveType: PrimitiveTypes.TriangleList));
        mesh.AddLod(new LCMeshLod(positions.Take(3).ToArray(), indices: new[] { 0, 1, 2 }, primitiveType: PrimitiveTypes.TriangleList));
        return mesh;
    }

    [Fact]
    public void MeshesSaved_AreLoadedBackWithTheirLods()
    {
        // Two meshes with different names and offsets, so a mix-up between them on load would show
        // in the field comparisons below.
        var meshes = new List<LCMesh> { CreateMesh("box", 0), CreateMesh("lc_lightmesh", 5) };

        _service.SaveMeshes(meshes, _project);
        var loaded = _service.LoadMeshes(_project, meshes.Select(x => x.Id), out var withErrors);

        Assert.False(withErrors);
        Assert.Equal(2, loaded.Count);
        foreach (var original in meshes)
        {
            // Assert.Single fails both when the id is missing and when it came back more than
            // once.
            var mesh = Assert.Single(loaded, x => x.Id == original.Id);
            Assert.Equal(original.Name, mesh.Name);
            Assert.Equal(original.Lods.Count, mesh.Lods.Count);
            for (var i = 0; i < original.Lods.Count; i++)
            {
                // Besides the geometry, the LOD ids and each LOD's MeshId link back to its mesh
                // must survive the round trip.
                Assert.Equal(original.Lods[i].Id, mesh.Lods[i].Id);
                Assert.Equal(original.Id, mesh.Lods[i].MeshId);
                Assert.Equal(original.Lods[i].Positions, mesh.Lods[i].Positions);
                Assert.Equal(original.Lods[i].Normals, mesh.Lods[i].Normals);
                Assert.Equal(original.Lods[i].Colors, mesh.Lods[i].Colors);
                Assert.Equal(original.Lods[i].Indices, mesh.Lods[i].Indices);
                Assert.Equal(original.Lods[i].Bounds, mesh.Lods[i].Bounds);
                Assert.Equal(original.Lods[i].VertexFormat, mesh.Lods[i].VertexFormat);
            }
        }
    }

    [Fact]
    public void LoadMeshes_MissingFile_SetsWithErrorsAndLoadsTheRest()
    {
        var mesh = CreateMesh("box", 0);
        _service.SaveMeshes(new List<LCMesh> { mesh }, _project);

        // mesh.Id + 1 was never saved, so its file is absent.
        var loaded = _service.LoadMeshes(_project, new[] { mesh.Id, mesh.Id + 1 }, out var withErrors);

        Assert.True(withErrors);
        // The absent id is skipped rather than ending the load: only the saved mesh comes back.
        Assert.Equal(mesh.Id, Assert.Single(loaded).Id);
    }

    [Fact]
    public void SaveMeshes_InNewProjectFormat_KeepsMeshFilesAlreadyOnDisk()
    {
        var mesh = CreateMesh("box", 0);
        // Materials are saved first, so the project already holds saved data before the mesh file
        // is written by hand.
        _service.SaveMaterials(new List<LCMaterial> { LCMaterial.Default }, _project);
        var meshFile = Path.Combine(LCFileManager.GetMeshesFolderPath(_project), $"{mesh.Id}.lcez");
        Directory.CreateDirectory(Path.GetDirectoryName(meshFile)!);
        // The text is not a mesh at all; it only shows whether SaveMeshes overwrote the file.
        File.WriteAllText(meshFile, "kept");

        _service.SaveMeshes(new List<LCMesh> { mesh }, _project);

        // A mesh file already on disk with the same id is left untouched by SaveMeshes.
        Assert.Equal("kept", File.ReadAllText(meshFile));
    }

    [Fact]
    public void MaterialsSaved_AreLoadedBackWithTheirTextures()
    {
        // The texture file must exist in the project's textures folder before the material refers
        // to it; the test never checks its single byte.
        var texturesFolder = LCFileManager.GetTexturesFolderPath(_project);
        Directory.CreateDirectory(texturesFolder);
        var texturePath = Path.Combine(texturesFolder, "wood.png");
        File.WriteAllBytes(texturePath, new byte[] { 1 });
        var texture = new LCTexture(texturePath);
        var textured = new LCMaterial("wood", LCMaterial.DefaultAmbient, new Vector4(0.5f, 0.4f, 0.3f, 1), LCMaterial.DefaultSpecular, 12f, texture, null, null);
        var plain = new LCMaterial("plain", LCMaterial.DefaultAmbient, LCMaterial.DefaultDiffuse, LCMaterial.DefaultSpecular, 20f, null, null, null);

        _service.SaveMaterials(new List<LCMaterial> { textured, plain }, _project);
        var loaded = _service.LoadMaterials(_project, out var withErrors);

        Assert.False(withErrors);
        Assert.Equal(2, loaded.Count);
        // The texture comes back with the same Id and full path. The plain material comes back
        // with no diffuse texture.
        var wood = Assert.Single(loaded, x => x.Id == textured.Id);
        Assert.Equal("wood", wood.Name);
        Assert.Equal(new Vector4(0.5f, 0.4f, 0.3f, 1), wood.Diffuse);
        Assert.Equal(12f, wood.Shiness);
        Assert.Equal(texture.Id, wood.DiffuseTexture.Id);
        Assert.Equal(texturePath, wood.DiffuseTexture.FullPath);
        Assert.Null(Assert.Single(loaded, x => x.Id == plain.Id).DiffuseTexture);
    }
}
