/*
 * Holds a single ScenarioFrame, set at construction and exposed read-only as Frame.
 */
namespace AlbeDor.ViewModel.Controls
{
    public class CustomImageVM
    {
        public CustomImageVM(AlbeDor.Model.Base.ScenarioFrame frame)
        {
            Frame = frame;
        }

        public AlbeDor.Model.Base.ScenarioFrame Frame { get; }
    }
}
