/*
 * Immutable event data for a scene object under the cursor: its name, position, a preformatted
 * light-intensity text and its distance.
 */
using System.Numerics;

namespace AlbeDor.ViewModel.Utils.CustomEventArgs
{
    public class SceneObjectIsUnderCursorEventArgs : System.EventArgs
    {
        public SceneObjectIsUnderCursorEventArgs(string name,
            Vector3 position,
            string lightIntensity,
            float distance)
        {
            Name= name;
            Position= position;
            LightIntensity= lightIntensity;
            Distance = distance;
        }
        /// <summary>
        /// The properties are get-only, so their values are fixed when the object is constructed.
        /// </summary>
        public string? Name { get; }

        public Vector3 Position { get; }
        public string? LightIntensity { get; }
        public float Distance { get; }

    }
}
