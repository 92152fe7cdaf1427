using System;
using System.Globalization;

namespace AlbeDor.Model.Entities
{
    /// <summary>
    /// Title page of a project: what it is, for whom, by whom and where. The export writes the same
    /// fields to the controller (AlbeDorProjectInfo).
    /// </summary>
    public class ProjectInfo
    {
        public ProjectInfo()
        {
            Title = string.Empty;
            Date = DateTime.Now;
            AssembledBy = new CompanyInfo();
            Customer = new CompanyInfo();
            Description = string.Empty;
            ObjectAddress = string.Empty;
            ObjectCoordinates = string.Empty;
        }

        public string Title { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Who made the project.
        /// </summary>
        public CompanyInfo AssembledBy { get; set; }

        public CompanyInfo Customer { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Postal address of the lit object.
        /// </summary>
        public string ObjectAddress { get; set; }

        /// <summary>
        /// "latitude, longitude" in degrees with a decimal point, as a map takes it, e.g.
        /// "55.7539, 37.6208".
        /// </summary>
        public string ObjectCoordinates { get; set; }

        /// <summary>
        /// Latitude and longitude read from ObjectCoordinates; (0, 0) when it holds no two numbers.
        /// </summary>
        public (double latitude, double longitude) GetCoordinates()
        {
            var parts = (ObjectCoordinates ?? string.Empty)
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return (latitude, longitude);
            }
            return (0, 0);
        }
    }
}
