namespace FleetViewClient.Models
{
    /// <summary>
    /// A prefix offered for a component type (json\prefix.json).
    /// </summary>
    public class PrefixPlatform
    {
        public string ClassName { get; set; }
        public string PrefixName { get; set; }
    }
}
