namespace AlbeDor.Model.Entities.Drawable.LampData
{
    /// <summary>
    /// Manufacturer identification of a lamp. All fields are plain strings and start as null in a
    /// default value.
    /// </summary>
    public struct Vendor
    {
        /// <summary>
        /// Код производителя 1.4.1
        /// </summary>
        public string ProducerCode;
        /// <summary>
        /// Код серии лампы 1.4.1
        /// </summary>
        public string Series;
        /// <summary>
        /// Название лампы от производителя
        /// </summary>
        public string LampName;
        /// <summary>
        /// Код производителя 1.4.2
        /// </summary>
        public string ProducerCatalogCode;
        /// <summary>
        /// Код производителя 1.4.3
        /// </summary>
        public string ProducerCatalogSubCode;
    }
}
