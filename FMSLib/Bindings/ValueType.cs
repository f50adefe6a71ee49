using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FMSLib.Bindings
{
    /// <summary>
    /// The kind of value a tag carries. Stored in JSON by name, so the files stay readable.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ValueType
    {
        NUMBER,
        GEO_LOCATION,
        STRING
    }
}
