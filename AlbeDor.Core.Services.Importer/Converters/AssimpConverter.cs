/*
 * Converts 3D model files and streams read through Assimp into LCModelData, which holds a root
 * LCDrawingDataNode tree, a list of LCMesh and a list of LCMaterial. Each import call first
 * applies the given settings and recreates the per-import caches, then loads an Assimp Scene and
 * walks its node tree recursively to build drawing nodes. Each referenced mesh and material is
 * converted once, through dictionaries keyed by the Assimp objects. Nodes whose names contain
 * "_lclod" add detail levels to the LCMesh of the same base name. After the walk, settings return
 * to defaults, LODs are sorted, empty top-level nodes are dropped and top-level mesh nodes are
 * re-centred on their bounds; the caches and settings are instance fields shared by every call.
 */
using Assimp;
using AlbeDor.CommonEntities.Cache;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Core.Services.Importer.Exceptions;
using AlbeDor.Global;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using AlbeDor.CommonEntities.Enums;
using Matrix4x4 = Assimp.Matrix4x4;

namespace AlbeDor.Core.Services.Importer.Converters
{
    //will be used for import Fbx, 3ds, Obj, Ifc, gltf, glb
    public class AssimpConverter : IConverter
    {
        //define default preset 
        private static readonly PostProcessSteps DefaultPostProcessStepsPreset = PostProcessPreset.TargetRealTimeMaximumQuality;

        private const bool DefaultFlipNormals = false;
        /// <summary>
        /// Angle in degrees handed to Assimp's NormalSmoothingAngleConfig before each import.
        /// </summary>
        private const float DefaultNormalSmoothingAngle = 66f;

        /// <summary>
        /// Values written into a vertex when the Assimp mesh has no vertex color channel 0, no
        /// normals or no texture channel 0.
        /// </summary>
        private static readonly Vector4 DefaultVertexColor = Vector4.One;
        private static readonly Vector3 DefaultNormal = Vector3.Zero;
        private static readonly Vector2 DefaultTextureCoordinate = Vector2.Zero;

        /// <summary>
        /// Working settings for the current import: ReadSettings overwrites them, and
        /// RestoreDefaultSettings puts the defaults back after a successful build.
        /// </summary>
        private PostProcessSteps _postProcessStepsPreset = DefaultPostProcessStepsPreset;
        private bool _flipNormals = DefaultFlipNormals;
        private float _normalSmoothingAngle = DefaultNormalSmoothingAngle;
        private Vector4 _defaultVertexColor = DefaultVertexColor;
        private Vector3 _defaultNormal = DefaultNormal;
        private Vector2 _defaultTextureCoordinate = DefaultTextureCoordinate;

        private const string AssimpFbxScaling = "_$AssimpFbx$_Scaling";
        private const string AssimpFbxRotation = "_$AssimpFbx$_Rotation";
        private const string AssimpFbxTranslation = "_$AssimpFbx$_Translation";
        private const string AssimpFbxPreRotation = "_$AssimpFbx$_PreRotation";
        private const string AssimpFbxPreScaling = "_$AssimpFbx$_PreScaling";
        private const string AssimpFbxPreTranslation = "_$AssimpFbx$_PreTranslation";
        private const string AssimpFbxGeometricTranslation = "_$AssimpFbx$_GeometricTranslation";
        private const string AssimpFbxGeometricRotation = "_$AssimpFbx$_GeometricRotation";
        private const string AssimpFbxGeometricScaling = "_$AssimpFbx$_GeometricScaling";

        /// <summary>
        /// Suffixes of the helper nodes Assimp inserts when it splits FBX pivot transforms.
        /// IsNameReservedByAssimp matches them case-insensitively at the end of node names; such
        /// nodes get no drawing node of their own, and their transform is folded into the next
        /// regular node.
        /// </summary>
        private readonly string[] _assimpFbxReservedNames =
        //start Assimp reserved names
        {
            "_$AssimpFbx$_Scaling",
            "_$AssimpFbx$_Rotation",
            "_$AssimpFbx$_Translation",
            "_$AssimpFbx$_PreRotation",
            "_$AssimpFbx$_PreScaling",
            "_$AssimpFbx$_PreTranslation",
            "_$AssimpFbx$_GeometricTranslation",
            "_$AssimpFbx$_GeometricRotation",
            "_$AssimpFbx$_GeometricScaling"
        };
        /// <summary>
        /// Marker in a node name for an extra level of detail, such as "Chair_lclod1"; the checks
        /// ignore case.
        /// </summary>
        private const string LcLod = "_lclod";
        /// <summary>
        /// Converted meshes keyed by the Assimp mesh, so a mesh referenced by several nodes is
        /// converted once and shared. Also holds LOD-only placeholders, keyed by the first LOD's
        /// Assimp mesh until a base node adopts them.
        /// </summary>
        private Dictionary<Mesh, LCMesh> _allItemsMesh;
        /// <summary>
        /// Converted materials keyed by the Assimp material instance, so each material is converted
        /// once per import.
        /// </summary>
        private Dictionary<Assimp.Material, LCMaterial> _allMaterials;
        /// <summary>
        /// Meshes created by a detail level before their base node, keyed by name; rebuilt at
        /// the start of each import.
        /// </summary>
        private Dictionary<string, Mesh> _lodOnlyMeshes;

        public AssimpConverter()
        {

        }

        internal AssimpConverter(ConverterSettings converterSettings)
        {

        }
        /// <summary>
        /// Loads the file, builds the drawing node tree, then post-processes it. Throws
        /// FileNotFoundException when the file is missing, ImportSceneFromFileException when Assimp
        /// fails, and a plain Exception when no scene or root node results.
        /// </summary>
        public LCModelData ImportFile(string fileName, ConverterSettings converterSettings)
        {
            ReadSettings(converterSettings);
            // The caches are recreated before loading so meshes, materials and LOD placeholders
            // from an earlier import don't carry into this one.
            _allItemsMesh = new Dictionary<Mesh, LCMesh>();
            _allMaterials = new Dictionary<Assimp.Material, LCMaterial>();
            _lodOnlyMeshes = new Dictionary<string, Mesh>();
            var scene = GetAssimpSceneFromFile(fileName);
            
            if (scene == null)
            {
                throw new Exception("import error!!!");
            }
            var drawingDataNode = BuildDrawingData(new FileInfo(fileName), scene); //this is the node which is returned from the converter
            // The scene is cleared once the tree is built; the vertex and index arrays used by the
            // LC objects were created fresh in GenerateMesh.
            scene.Clear();
            if (drawingDataNode == null)
            {
                throw new Exception("import error!!!");
            }
            // The root is placed at the origin, whatever position the file's root transform
            // decomposed to.
            drawingDataNode.Position = Vector3.Zero;

            RestoreDefaultSettings();
            
            // Sorting waits until the whole tree is walked because LOD nodes and base nodes can
            // arrive in any order.
            _allItemsMesh.Values.ForEach(x => x.SortLods());

            RemoveEmptyNodes(drawingDataNode);
            RecalculatePivot(drawingDataNode);

            return new LCModelData
            {
                RootNode = drawingDataNode,
                Meshes = _allItemsMesh.Values.ToList(),
                Materials = _allMaterials.Values.ToList(),
            };
        }

        /// <summary>
        /// Runs the same pipeline as ImportFile for a stream whose format is hinted by ext. With no
        /// FileInfo, the root keeps an empty name, its position is not reset to the origin, and
        /// textures are found only at the path stored in the material.
        /// </summary>
        public LCModelData ImportStream(Stream stream, string ext, ConverterSettings converterSettings)
        {
            ReadSettings(converterSettings);
            _allItemsMesh = new Dictionary<Mesh, LCMesh>();
            _allMaterials = new Dictionary<Assimp.Material, LCMaterial>();
            _lodOnlyMeshes = new Dictionary<string, Mesh>();
            var scene = GetAssimpSceneFromStream(stream, ext);
            
            var drawingDataNode = BuildDrawingData(null, scene);

            RestoreDefaultSettings();
            
            _allItemsMesh.Values.ForEach(x => x.SortLods());

            RemoveEmptyNodes(drawingDataNode);
            RecalculatePivot(drawingDataNode);

            return new LCModelData
            {
                RootNode = drawingDataNode,
                Meshes = _allItemsMesh.Values.ToList(),
                Materials = _allMaterials.Values.ToList(),
            };
        }

        /// <summary>
        /// Copies import settings into the working fields, and a null argument leaves the current
        /// values in place. PostConverterPreset must have a value because .Value is read directly;
        /// any enum value not listed falls back to no post-processing.
        /// </summary>
        private void ReadSettings(ConverterSettings converterSettings)
        {
            if (converterSettings == null)
            {
                return;
            }
            switch (converterSettings.PostConverterPreset.Value)
            {
                case PostConverterPresetTypes.None:
                    _postProcessStepsPreset = PostProcessSteps.None;
                    break;
                case PostConverterPresetTypes.ConvertToLeftHanded:
                    _postProcessStepsPreset = PostProcessPreset.ConvertToLeftHanded;
                    break;
                case PostConverterPresetTypes.TargetRealTimeFast:
                    _postProcessStepsPreset = PostProcessPreset.TargetRealTimeFast;
                    break;
                case PostConverterPresetTypes.TargetRealTimeMaximumQuality:
                    _postProcessStepsPreset = PostProcessPreset.TargetRealTimeMaximumQuality;
                    break;
                case PostConverterPresetTypes.TargetRealTimeQuality:
                    _postProcessStepsPreset = PostProcessPreset.TargetRealTimeQuality;
                    break;
                default:
                    _postProcessStepsPreset = PostProcessSteps.None;
                    break;
            }
            _flipNormals = (bool)converterSettings.FlipNormals;
            _normalSmoothingAngle = (float)converterSettings.NormalSmoothingAngle;
        }

        private void RestoreDefaultSettings()
        {
            _postProcessStepsPreset = DefaultPostProcessStepsPreset;
            _flipNormals = DefaultFlipNormals;
            _normalSmoothingAngle = DefaultNormalSmoothingAngle;
            _defaultVertexColor = DefaultVertexColor;
            _defaultNormal = DefaultNormal;
            _defaultTextureCoordinate = DefaultTextureCoordinate;
        }

        /// <summary>
        /// Loads 3d model to Assimp Scene
        /// </summary>
        /// <param name="fileName">Path to 3d file</param>
        /// <returns></returns>
        private Scene GetAssimpSceneFromFile(string fileName)
        {
            // A missing file is reported before any Assimp work and is not wrapped in
            // ImportSceneFromFileException.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }

            using (var context = new AssimpContext())
            {
                // The smoothing angle is set on the context before the import so that it applies
                // to it.
                context.SetConfig(new NormalSmoothingAngleConfig(_normalSmoothingAngle));

                try
                {
                    Scene scene;

                    // A path containing a Cyrillic letter is opened here and handed to Assimp as a
                    // stream instead of a path; that call passes no format hint.
                    if (Regex.IsMatch(fileName, @"[А-Яа-я]"))
                    {
                        // FileShare.ReadWrite lets the file be read while another process has it
                        // open for writing.
                        using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            scene = context.ImportFileFromStream(fileStream, _postProcessStepsPreset);
                        }
                    }
                    else
                    {
                        scene = context.ImportFile(fileName, _postProcessStepsPreset);
                    }
                    return scene;
                }
                catch (Exception ex)
                {
                    // Any Assimp failure is rethrown as ImportSceneFromFileException, which
                    // carries only the original message.
                    throw new ImportSceneFromFileException(ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the whole stream into memory, then tries Assimp on the original stream with ext
        /// as the format hint. If that throws, it retries on the in-memory copy with no hint, and a
        /// failure of the retry reaches the caller. The source stream must be seekable, because its
        /// Position is reset after the copy.
        /// </summary>
        private Scene GetAssimpSceneFromStream(Stream stream, string ext)
        {
            using (var context = new AssimpContext())
            {
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    // CopyTo leaves the source at its end, so it is rewound before the first
                    // import attempt.
                    stream.Position = 0;
                    context.SetConfig(new NormalSmoothingAngleConfig(_normalSmoothingAngle));
                    try
                    {
                        return context.ImportFileFromStream(stream, _postProcessStepsPreset, ext);
                    }
                    catch
                    {
                        ms.Position = 0;
                        return context.ImportFileFromStream(ms, null);
                    }
                }
            }
        }
        

        //Mainly for OBJ file.
        //Parses OBJ and collects mtllib file names
        private IEnumerable<string> ParseObjFileForAddMtlFiles(string objFileName)
        {
            var mtlFileNames = new List<string>();
            using (StreamReader sr = new StreamReader(objFileName))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    if (line.Contains("mtllib"))
                    {
                        mtlFileNames.Add(line.Substring("mtllib".Length + 1));
                    }
                }
            }
            return mtlFileNames;
        }

        /// <summary>
        /// Creates New Drawing Data Node from Assimp Scene
        /// </summary>
        /// <param name="fileInfo">fileName to open</param>
        /// <param name="scene">Instance of Assimp Scene</param>
        /// <returns>Root drawing data node</returns>
        private LCDrawingDataNode BuildDrawingData(FileInfo fileInfo, Scene scene)
        {
            // A null scene yields null, which ImportFile turns into an exception.
            if (scene == null)
            {
                return null;
            }

            // The root is named after the file without its extension, or left empty for stream
            // imports.
            var ddNode = new LCDrawingDataNode { Name = fileInfo == null ? string.Empty : Path.GetFileNameWithoutExtension(fileInfo.Name) };
            // The Assimp root's transform is decomposed into the root drawing node, so the walk
            // below starts with an identity accumulated transform.
            CopyScaleRotationTranslation(scene.RootNode, ddNode, Matrix4x4.Identity);
            AddVertexData(fileInfo, scene, scene.RootNode, ddNode, Matrix4x4.Identity);
            return ddNode;
        }

        /// <summary>
        /// Recursively turns an Assimp node into drawing nodes under ddNode. previousNodeTransform
        /// carries the transforms of FBX helper nodes skipped above, so they can be folded into the
        /// next regular node. Meshes of this node become child drawing nodes of ddNode, and regular
        /// child nodes get new drawing nodes. Helper and LOD children are walked into ddNode
        /// itself.
        /// </summary>
        private void AddVertexData(FileInfo fileInfo, Scene scene, Node node, LCDrawingDataNode ddNode, Matrix4x4 previousNodeTransform)
        {
            Matrix4x4 transformMatrix;
            // A helper node adds its own transform to the accumulated one. A regular node's
            // transform was already decomposed into ddNode by the caller, so only the inherited
            // value passes on.
            if (IsNameReservedByAssimp(node.Name))
            {
                transformMatrix = node.Transform * previousNodeTransform;
            }
            else
            {
                transformMatrix = previousNodeTransform;
            }

            if (node.HasMeshes)
            {
                foreach (int meshIndex in node.MeshIndices)
                {
                    var assimpMesh = scene.Meshes[meshIndex];
                    // MaterialIndex is used without a range check, so each mesh has to reference
                    // an existing material.
                    var assimpMaterial = scene.Materials[assimpMesh.MaterialIndex];
                    
                    var mesh = GenerateMesh(assimpMesh, node.Name);
                    // GenerateMesh returns null for non-triangle meshes and for LOD nodes, whose
                    // geometry went into another mesh's LOD list, and no drawing node is created
                    // then.
                    if (mesh != null)
                    {
                        var material = ConvertAssimpMaterialToLcMaterial(assimpMaterial, fileInfo);
                        var lcDrawingData = new LCDrawingData(mesh, material);
                        // An unnamed mesh is named by its index in the scene, such as "Mesh 3".
                        var meshName = string.IsNullOrEmpty(assimpMesh.Name) ? $"Mesh {meshIndex}" : assimpMesh.Name;
                        var lcDrawingDataNode = new LCDrawingDataNode { Name = meshName, DrawingData = lcDrawingData };
                        // A mesh on a helper node takes the helper's transform combined with the
                        // accumulated one, because no regular drawing node carries that transform.
                        if (IsNameReservedByAssimp(node.Name))
                        {
                            CopyScaleRotationTranslation(node, lcDrawingDataNode, previousNodeTransform);
                        }
                        ddNode.Children.Add(lcDrawingDataNode);
                    }
                    
                }
            }

            for (int i = 0; i < node.ChildCount; i++)
            {
                var childNode = node.Children[i];
                LCDrawingDataNode childDdNode;
                // Helper and LOD children don't get their own drawing node, and their contents
                // attach to the current one.
                if (IsNameReservedByAssimp(childNode.Name) || childNode.Name.EndsWith(LcLod, StringComparison.InvariantCultureIgnoreCase))
                {
                    childDdNode = ddNode;
                }
                else
                {
                    childDdNode = new LCDrawingDataNode { Name = childNode.Name };
                    // The accumulated helper transform is folded into this child's position,
                    // rotation and scale.
                    CopyScaleRotationTranslation(childNode, childDdNode, transformMatrix);
                    // After it is folded into the first regular child, the accumulated transform
                    // is reset, so later siblings in this loop and their subtrees start from
                    // identity.
                    transformMatrix = Matrix4x4.Identity;
                    ddNode.Children.Add(childDdNode);
                }
                AddVertexData(fileInfo, scene, childNode, childDdNode, transformMatrix);
            }
        }

        /// <summary>
        /// Builds vertex arrays from an Assimp mesh and either stores them as a detail level of a
        /// named LCMesh or returns the LCMesh for this Assimp mesh. Returns null when the index
        /// count is not a multiple of three and for every LOD node.
        /// </summary>
        private LCMesh GenerateMesh(Mesh assimpMesh, string nodeName)
        {
            var meshPrimitive = assimpMesh.PrimitiveType.ToPrimitiveType();
            int numVertices = assimpMesh.VertexCount;
            var positions = new Vector3[numVertices];
            var vertexColors = new Vector4[numVertices];
            var normals = new Vector3[numVertices];
            var textureCoordinates = new Vector2[numVertices];
            var indices = new List<int>();

            for (int i = 0; i < numVertices; i++)
            {
                positions[i] = assimpMesh.Vertices[i].ToVector3();
                // Only vertex color channel 0 and texture channel 0 are read; missing data falls
                // back to the working defaults.
                vertexColors[i] = assimpMesh.HasVertexColors(0) ? assimpMesh.VertexColorChannels[0][i].ToVector4() : _defaultVertexColor;
                if (assimpMesh.HasNormals)
                {
                    normals[i] = assimpMesh.Normals[i].ToVector3();
                }
                else
                {
                    normals[i] = _defaultNormal;
                }
                // The V coordinate is flipped, so a UV of (0.2, 0.25) becomes (0.2, 0.75).
                textureCoordinates[i] = assimpMesh.HasTextureCoords(0) ? new Vector2(assimpMesh.TextureCoordinateChannels[0][i].X, 1 - assimpMesh.TextureCoordinateChannels[0][i].Y) : _defaultTextureCoordinate;
            }

            var vertexIndices = assimpMesh.GetIndices();

            // An index count not divisible by three, such as 4 from two lines, drops the mesh; the
            // check looks only at the count.
            if (vertexIndices.Length % 3 != 0)
            {
                return null; //object without triangle faces
            }
            
            //assimp import mesh contains the same vertex within mesh and indices
            indices.AddRange(vertexIndices);

            // Flipping negates every normal and swaps the second and third index of each triangle
            // so the winding turns as well: (0, 1, 2) becomes (0, 2, 1).
            if (_flipNormals)
            {
                for (int j = 0; j < numVertices; j++)
                {
                    normals[j] = -normals[j];
                }

                for (int m = 0; m < indices.Count; m += 3)
                {
                    int tmp = indices[m + 1];
                    indices[m + 1] = indices[m + 2];
                    indices[m + 2] = tmp;
                }
            }
            
            // A LOD node such as "Chair_lclod2" splits into the base name "Chair" and level 2. If
            // the text after the marker isn't a number, TryParse leaves the level at 0.
            if (nodeName.ToLower().Contains(LcLod)) //process LOD
            {
                var nameWithoutLod = nodeName.Substring(0, nodeName.IndexOf(LcLod, StringComparison.InvariantCultureIgnoreCase));
                int.TryParse(nodeName.Substring((nameWithoutLod + LcLod).Length), out var lod);

                // The base mesh is looked up by exact, case-sensitive LCMesh name. When none
                // exists yet, a placeholder is registered under this Assimp mesh and remembered in
                // _lodOnlyMeshes so the base node can adopt it later.
                var mesh = _allItemsMesh.Values.FirstOrDefault(x => x.Name.Equals(nameWithoutLod));
                if (mesh == null)
                {
                    mesh = new LCMesh(nameWithoutLod, LCMeshDescription.Default);
                    _allItemsMesh.Add(assimpMesh, mesh);
                    _lodOnlyMeshes[nameWithoutLod] = assimpMesh;
                }
                var meshLod = new LCMeshLod(positions, vertexColors, normals, textureCoordinates, null, indices.ToArray(), meshPrimitive,
                    default(CullMode?), false, 0, mesh.Id, mesh.Name){LodLevel = lod};
                mesh.AddLod(meshLod);

                // LOD geometry never gets its own drawing node.
                return null;
            }

            // An Assimp mesh already converted for another node returns the same LCMesh without
            // adding another base level.
            if (_allItemsMesh.TryGetValue(assimpMesh, out var lcMesh))
            {
                return lcMesh;
            }
            // If LOD nodes with this name came first, their placeholder is taken over: it is
            // rekeyed from the LOD's Assimp mesh to this one and removed from the pending list.
            if (_lodOnlyMeshes.TryGetValue(nodeName, out var lodAssimpMesh))
            {
                lcMesh = _allItemsMesh[lodAssimpMesh];
                _allItemsMesh.Remove(lodAssimpMesh);
                _lodOnlyMeshes.Remove(nodeName);
            }
            else
            {
                // A new base mesh is named after the node, not after the Assimp mesh.
                lcMesh = new LCMesh(nodeName, LCMeshDescription.Default);
            }
            _allItemsMesh.Add(assimpMesh, lcMesh);
            var originMeshLod = new LCMeshLod(positions, vertexColors, normals, textureCoordinates, null, indices.ToArray(),
                meshPrimitive, default(CullMode?), false, 0, lcMesh.Id, lcMesh.Name);
            // Level -1 at index 0 marks the file's own geometry as the base, ahead of the numbered
            // levels added by LOD nodes.
            originMeshLod.LodLevel = -1;
            
            lcMesh.InsertTo(0, originMeshLod);

            return lcMesh;
        }

        /// <summary>
        /// Converts an Assimp material once per import. Each color and the shininess come from the
        /// file when present and from LCMaterial defaults otherwise, and the diffuse, opacity and
        /// specular textures are resolved against the model's folder.
        /// </summary>
        private LCMaterial ConvertAssimpMaterialToLcMaterial(Assimp.Material assimpMaterial, FileInfo modelFileInfo)
        {
            if (_allMaterials.TryGetValue(assimpMaterial, out var lcMaterial))
            {
                return lcMaterial;
            }
            var colambient = assimpMaterial.HasColorAmbient ? assimpMaterial.ColorAmbient.ToVector4() : LCMaterial.DefaultAmbient;
            var coldiffuse = assimpMaterial.HasColorDiffuse ? assimpMaterial.ColorDiffuse.ToVector4() : LCMaterial.DefaultDiffuse;
            var colspecular = assimpMaterial.HasColorSpecular ? assimpMaterial.ColorSpecular.ToVector4() : LCMaterial.DefaultSpecular;
            var shininess = assimpMaterial.HasShininess ? assimpMaterial.Shininess : LCMaterial.DefaultShiness;

            var diffuseTexture = GetDiffuseTextureFromMaterial(assimpMaterial, modelFileInfo);
            var opacityTexture = GetOpacityTextureFromMaterial(assimpMaterial, modelFileInfo);
            var specularTexture = GetSpecularTextureFromMaterial(assimpMaterial, modelFileInfo);

            lcMaterial = new LCMaterial(assimpMaterial.Name, colambient, coldiffuse, colspecular, shininess, diffuseTexture, opacityTexture, specularTexture);
            _allMaterials.Add(assimpMaterial, lcMaterial);
            return lcMaterial;
        }

        private LCTexture GetNormalTextureFromMaterial(Assimp.Material material, FileInfo fileInfo)
        {
            if(material == null)
            {
                return null;
            }
            if (!material.HasTextureHeight)
            {
                return null;
            }
            return GetTextureFromMaterial(material, fileInfo, TextureType.Height, 0);
        }

        private static LCTexture GetSpecularTextureFromMaterial(Assimp.Material assimpMaterial, FileInfo fileInfo)
        {
            if (assimpMaterial == null)
            {
                return null;
            }
            if (!assimpMaterial.HasTextureSpecular)
            {
                return null;
            }
            return GetTextureFromMaterial(assimpMaterial, fileInfo, TextureType.Specular, 0);
        }

        private static LCTexture GetDiffuseTextureFromMaterial(Assimp.Material assimpMaterial, FileInfo fileInfo)
        {
            if (assimpMaterial == null)
            {
                return null;
            }
            if (!assimpMaterial.HasTextureDiffuse)
            {
                return null;
            }
            return GetTextureFromMaterial(assimpMaterial, fileInfo, TextureType.Diffuse, 0);
        }

        private static LCTexture GetOpacityTextureFromMaterial(Assimp.Material assimpMaterial, FileInfo fileInfo)
        {
            if (assimpMaterial == null)
            {
                return null;
            }
            if (!assimpMaterial.HasTextureOpacity)
            {
                return null;
            }
            return GetTextureFromMaterial(assimpMaterial, fileInfo, TextureType.Opacity, 0);
        }

        /// <summary>
        /// Returns null when the material is null, has no texture of this type, the index is out of
        /// range, or the file can't be found. File.Exists resolves a stored relative path against
        /// the current directory. A path that doesn't exist as stored is retried by file name alone
        /// under the model's folder, which needs fileInfo.
        /// </summary>
        private static LCTexture GetTextureFromMaterial(Assimp.Material material, FileInfo fileInfo, TextureType textureType, int textureIndex)
        {
            if (material == null)
            {
                return null;
            }
            var numTextures = material.GetMaterialTextureCount(textureType);

            if (numTextures <= 0)
            {
                return null;
            }

            if (textureIndex < 0)
            {
                return null;
            }

            if (textureIndex >= numTextures)
            {
                return null;
            }

            material.GetMaterialTexture(textureType, textureIndex, out TextureSlot textureSlot);
            var fileName = textureSlot.FilePath;
            if (!File.Exists(fileName))
            {
                fileName = fileInfo == null ? string.Empty : FindFile(fileInfo.DirectoryName, Path.GetFileName(fileName));
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }
            }
            return new LCTexture(fileName);
        }

        /// <summary>
        /// Depth-first search for filename in path and up to level nested subfolders; the default
        /// of 2 covers the folder, its subfolders and their subfolders. The first match wins. An
        /// error while listing a folder ends only that folder's search with an empty string, and
        /// its siblings are still searched.
        /// </summary>
        private static string FindFile(string path, string filename, int level = 2)
        {
            try
            {
                var filePath = Path.Combine(path, filename);
                if (File.Exists(filePath))
                {
                    return filePath;
                }
                if (level <= 0)
                {
                    return string.Empty;
                }
                foreach (var dir in Directory.GetDirectories(path))
                {
                    var foundPath = FindFile(dir, filename, level - 1);
                    if (!string.IsNullOrEmpty(foundPath))
                    {
                        return foundPath;
                    }
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Computes the center of the mesh bounds and, when it isn't the origin, passes it to
        /// RecalculatePositions. The center is returned so the caller can store it as the node
        /// position.
        /// </summary>
        private static Vector3 RecalculatePivot(LCDrawingData drawingData)
        {
            var bounds = drawingData.Mesh.GetBounds();
            var center = bounds.GetCenter();
            if (center.Equals(Vector3.Zero))
            {
                return center;
            }
            drawingData.Mesh.RecalculatePositions(center);
            
            return center;
        }

        /// <summary>
        /// Decomposes the transform of from, combined with previousTransform unless that is
        /// identity, into the node's position, rotation and scale. The rotation is normalized and
        /// then copied component by component into a System.Numerics quaternion.
        /// </summary>
        private static void CopyScaleRotationTranslation(Node from, LCDrawingDataNode to, Matrix4x4 previousTransform)
        {
            Matrix4x4 m;
            if (previousTransform != Matrix4x4.Identity)
            {
                m = from.Transform * previousTransform;
            }
            else
            {
                m = from.Transform;
            }
            m.Decompose(out Vector3D scale, out Assimp.Quaternion rotation, out Vector3D translation);
            rotation.Normalize();
            to.Position = translation.ToVector3();
            to.Orientation = new System.Numerics.Quaternion(rotation.X, rotation.Y, rotation.Z, rotation.W);
            to.Scale = scale.ToVector3();
        }

        /// <summary>
        /// True when the name ends with any helper suffix, ignoring case, such as
        /// "Arm_$AssimpFbx$_Rotation".
        /// </summary>
        private bool IsNameReservedByAssimp(string name)
        {
            return _assimpFbxReservedNames.Any(reservedName => name.EndsWith(reservedName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Removes empty nodes in scene
        /// </summary>
        /// <param name="node">Root node to remove empty nodes</param>
        private static void RemoveEmptyNodes(LCDrawingDataNode node)
        {
            // The loop walks backwards so that removing a child doesn't shift the ones still to
            // visit. Only the root's direct children are checked.
            for (var i = node.Children.Count - 1; i >= 0; i--)
            {
                var childNode = node.Children[i];
                if (childNode.HasMeshes()) //if node contains mesh go further
                {
                    continue;
                }
                node.Children.Remove(childNode); //if not - remove node
            }
        }

        /// <summary>
        /// Re-centres each direct child of the root that carries drawing data and stores the
        /// returned center as its position.
        /// </summary>
        private static void RecalculatePivot(LCDrawingDataNode node)
        {
            node.Children.Where(x => x.DrawingData != null).ForEach(x =>
            {
                x.Position = RecalculatePivot(x.DrawingData);
            });
        }
    }
}
