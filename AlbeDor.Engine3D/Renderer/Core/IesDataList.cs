/*
 * Holds a list of float arrays with a separately stored length.
 */
namespace AlbeDor.Engine3D.Renderer.Core
{
    public struct IesDataList(List<float[]> data, int length)
    {
        public readonly List<float[]> Data = data;
        public readonly int Length = length;
    }
}
