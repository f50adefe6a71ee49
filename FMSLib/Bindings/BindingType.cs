using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FMSLib.Bindings
{
    /// <summary>
    /// How the client reads a tag's value. Stored in JSON by name, so the files stay readable.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BindingType
    {
        ON_CHANGE,
        RUNNING_HOURS,
        GEO_LOCATION,
        STATIC,
        ANALOG_STRING,
        ANALOG_DATETIME,
        ANALOG_TIME
    }
}
