using System.Collections.Generic;

namespace FMSLib.Models
{
    /// <summary>
    /// The shape of json\fms.json: the vessel this installation is set to, its token and its tags.
    /// </summary>
    public class Config
    {
        public int VesselId { get; set; }
        public string VesselName { get; set; }
        public string Token { get; set; }
        public List<ConfiguredBinding> Bindings { get; set; }
    }
}
