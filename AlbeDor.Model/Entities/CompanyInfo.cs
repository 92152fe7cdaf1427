/*
 * Serializes five contact fields into one string joined by Delimiter, and the string constructor
 * parses them back, so a ToString result round-trips when no field contains the delimiter.
 */
namespace AlbeDor.Model.Entities
{
    public class CompanyInfo
    {
        public const string Delimiter = "---\\\\\\---";

        public CompanyInfo() { }

        public CompanyInfo(string formattedString)
        {
            if (!string.IsNullOrEmpty(formattedString))
            {
                var fields = formattedString.Split(new[] { Delimiter }, StringSplitOptions.None);
                // A null or empty input, or one with fewer than five pieces, leaves every property
                // null. Pieces after the fifth are ignored.
                if (fields.Length >= 5)
                {
                    Name = fields[0];
                    Company = fields[1];
                    Address = fields[2];
                    Phone = fields[3];
                    Email = fields[4];
                }
            }
        }

        public string Name { get; set; }
        public string Company { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }

        public override string ToString()
        {
            return $"{Name}{Delimiter}{Company}{Delimiter}{Address}{Delimiter}{Phone}{Delimiter}{Email}";
        }
    }
}
