// Stand-in for the AssimpNet library (its native Assimp is not served by any registry): a small reader
// of Wavefront OBJ models with MTL colours, written from this project's callers and the OBJ/MTL formats.
namespace Assimp
{
    /// <summary>
    /// Flag values as Assimp defines them. The reader carries out Triangulate, GenerateNormals,
    /// GenerateSmoothNormals, JoinIdenticalVertices, MakeLeftHanded, FlipUVs and FlipWindingOrder;
    /// the other steps only optimise or validate and change nothing here.
    /// </summary>
    [Flags]
    public enum PostProcessSteps
    {
        None = 0x0,
        CalculateTangentSpace = 0x1,
        JoinIdenticalVertices = 0x2,
        MakeLeftHanded = 0x4,
        Triangulate = 0x8,
        GenerateNormals = 0x20,
        GenerateSmoothNormals = 0x40,
        SplitLargeMeshes = 0x80,
        LimitBoneWeights = 0x200,
        ValidateDataStructure = 0x400,
        ImproveCacheLocality = 0x800,
        RemoveRedundantMaterials = 0x1000,
        SortByPrimitiveType = 0x8000,
        FindDegenerates = 0x10000,
        FindInvalidData = 0x20000,
        GenerateUVCoords = 0x40000,
        FindInstances = 0x100000,
        OptimizeMeshes = 0x200000,
        FlipUVs = 0x800000,
        FlipWindingOrder = 0x1000000,
    }

    public static class PostProcessPreset
    {
        public static PostProcessSteps ConvertToLeftHanded =>
            PostProcessSteps.MakeLeftHanded | PostProcessSteps.FlipUVs | PostProcessSteps.FlipWindingOrder;

        public static PostProcessSteps TargetRealTimeFast =>
            PostProcessSteps.CalculateTangentSpace | PostProcessSteps.GenerateNormals | PostProcessSteps.JoinIdenticalVertices |
            PostProcessSteps.Triangulate | PostProcessSteps.GenerateUVCoords | PostProcessSteps.SortByPrimitiveType;

        public static PostProcessSteps TargetRealTimeQuality =>
            PostProcessSteps.CalculateTangentSpace | PostProcessSteps.GenerateSmoothNormals | PostProcessSteps.JoinIdenticalVertices |
            PostProcessSteps.ImproveCacheLocality | PostProcessSteps.LimitBoneWeights | PostProcessSteps.RemoveRedundantMaterials |
            PostProcessSteps.SplitLargeMeshes | PostProcessSteps.Triangulate | PostProcessSteps.GenerateUVCoords |
            PostProcessSteps.SortByPrimitiveType | PostProcessSteps.FindDegenerates | PostProcessSteps.FindInvalidData;

        public static PostProcessSteps TargetRealTimeMaximumQuality =>
            TargetRealTimeQuality | PostProcessSteps.FindInstances | PostProcessSteps.ValidateDataStructure | PostProcessSteps.OptimizeMeshes;
    }

    /// <summary>
    /// A named import setting handed to AssimpContext.SetConfig.
    /// </summary>
    public abstract class PropertyConfig
    {
        protected PropertyConfig(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Largest angle in degrees between two faces whose normals GenerateSmoothNormals averages.
    /// </summary>
    public sealed class NormalSmoothingAngleConfig : PropertyConfig
    {
        public const string NormalSmoothingAngleConfigName = "PP_GSN_MAX_SMOOTHING_ANGLE";

        public NormalSmoothingAngleConfig(float maxAngle) : base(NormalSmoothingAngleConfigName)
        {
            Value = maxAngle;
        }

        public float Value { get; }
    }

    public class AssimpException : Exception
    {
        public AssimpException(string message) : base(message) { }
    }
}
