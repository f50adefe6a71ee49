using System.Collections.Generic;
using FMSLib.Bindings;

namespace FMSLib.Models
{
    /// <summary>
    /// One data tag: its name is "type.component.property", Namespace is the component and Class
    /// is the type.
    /// </summary>
    public class ConfiguredBinding
    {
        private Dictionary<string, string> settings = new Dictionary<string, string>();

        public string DataTagName { get; set; }
        public string Namespace { get; set; }
        public string Class { get; set; }
        public BindingType BindingType { get; set; }
        public Bindings.ValueType ValueType { get; set; }

        /// <summary>
        /// Never null: a null given here, or read from a file, becomes an empty dictionary.
        /// </summary>
        public Dictionary<string, string> Settings
        {
            get { return settings; }
            set { settings = value ?? new Dictionary<string, string>(); }
        }

        /// <summary>
        /// The stored value of the setting, or defaultValue where the tag has none.
        /// </summary>
        public string GetStringSetting(string key, string defaultValue)
        {
            string value;
            return settings.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// A copy with a Settings dictionary of its own, so changes to one never reach the other.
        /// </summary>
        public ConfiguredBinding MakeDeepCopy()
        {
            var copy = (ConfiguredBinding)MemberwiseClone();
            copy.settings = new Dictionary<string, string>(settings);
            return copy;
        }
    }
}
