namespace AlbeDor.Model.Entities.Drawable.LampData
{
    public class AddressMap
    {
        // Properties
        /// <summary>
        /// Preserve "/" instead of "."
        /// </summary>
        public string DmxAddress { get; set; }
        public int Address { get; set; } // mandatory
        public int ColorMapIndex { get; set; }
        /// <summary>
        /// Not mandatory
        /// </summary>
        public int Universe { get; set; } = -1;
    }
}
