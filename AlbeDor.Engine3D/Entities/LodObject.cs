/*
 * Holds a fixed number of drawing-data slots that start empty and are read and written by index;
 * out-of-range indices are ignored on write and read back as null.
 */
namespace AlbeDor.Engine3D.Entities
{
    public class LodObject
    {
        public EngineDrawingData[] DrawingDatas { get; }

        public LodObject(int numberOfDrawingDatas)
        {
            DrawingDatas = new EngineDrawingData[numberOfDrawingDatas];

            for (int i = 0; i < DrawingDatas.Length; i++)
            {
                DrawingDatas[i] = null;
            }
        }

        public EngineDrawingData GetDrawingData(int drawingDataIndex)
        {
            // An out-of-range read returns null, the same as an unset slot, so callers cannot tell
            // the two apart.
            if (drawingDataIndex < 0 || drawingDataIndex >= DrawingDatas.Length) { return null; }

            return DrawingDatas[drawingDataIndex];
        }

        public void SetDrawingData(int drawingDataIndex, EngineDrawingData drawingData)
        {
            if (drawingDataIndex < 0 || drawingDataIndex >= DrawingDatas.Length) { return; }

            DrawingDatas[drawingDataIndex] = drawingData;
        }
    }
}
