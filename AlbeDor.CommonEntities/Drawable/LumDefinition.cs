namespace AlbeDor.CommonEntities.Drawable
{
    /// <summary>
    /// The descriptive header of a photometric file.
    /// </summary>
    public class LumDefinition
    {
        public string Standard { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string Test { get; set; } = string.Empty;
        public string Testlab { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
        public string Luminaire { get; set; } = string.Empty;
        public string Lumcat { get; set; } = string.Empty;
        public string Lamp { get; set; } = string.Empty;
        public string Lampcat { get; set; } = string.Empty;
        public string MainCategory { get; set; } = string.Empty;
        public string Search { get; set; } = string.Empty;
        public string Other { get; set; } = string.Empty;

        /// <summary>
        /// EULUMDAT symmetry indicator (0 none ... 4 both planes).
        /// </summary>
        public int SymmetryType { get; set; }

        /// <summary>
        /// Apparent power, VA.
        /// </summary>
        public float PowerWoltAmps { get; set; }
    }
}
