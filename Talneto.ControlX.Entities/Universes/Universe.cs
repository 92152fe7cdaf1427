/*
 * Holds a universe's DmxSize and UId values; the lamp Footprint and IsLicensed flag are left out
 * of JSON serialization.
 */
namespace Talneto.ControlX.Entities.Universes
{
    using Talneto.ControlX.Entities.Lamps;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    public class Universe
    {
        public int DmxSize { get; set; }
        public short UId { get; set; }

        [JsonIgnore]
        public List<Lamp> Footprint { get; set; }

        [JsonIgnore]
        public bool IsLicensed { get; set; }
    }
}
