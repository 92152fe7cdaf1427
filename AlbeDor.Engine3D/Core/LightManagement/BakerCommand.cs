/*
 * Pairs a command id with an untyped payload object that the receiver must cast according to the
 * id.
 */
namespace AlbeDor.Engine3D.Core.LightManagement
{
    public struct BakerCommand
    {
        public BakerCommandId BakerCommandId;
        public object Data;

        public BakerCommand(BakerCommandId bakerCommandId, object data)
        {
            BakerCommandId = bakerCommandId;
            Data = data;
        }
    }
}
