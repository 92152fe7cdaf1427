/*
 * Wraps each drawing-data slot of a LodObject in an IntermediateDrawingData, keeping every slot at
 * the same index and leaving empty slots null; Cleanup then releases each wrapper and drops the
 * array.
 */
namespace AlbeDor.Engine3D.Entities
{
    public class IntermediateLodObject
    {
        public IntermediateDrawingData[] SubObjects { get; private set; }

        public IntermediateLodObject(LodObject lodObject)
        {
            SubObjects = new IntermediateDrawingData[lodObject.DrawingDatas.Length];

            for (int i = 0; i < lodObject.DrawingDatas.Length; i++)
            {
                var engineDrawingData = lodObject.GetDrawingData(i);

                // GetDrawingData returns null for slots that were never filled, so those indices
                // stay null here.
                if (engineDrawingData == null)
                {
                    SubObjects[i] = null;
                    continue;
                }

                IntermediateDrawingData drawingData = new IntermediateDrawingData(engineDrawingData);

                SubObjects[i] = drawingData;
            }
        }

        public void Cleanup()
        {
            for (int i = 0; i < SubObjects.Length; i++)
            {
                SubObjects[i]?.Cleanup();
                SubObjects[i] = null;
            }

            SubObjects = null;
        }
    }
}
