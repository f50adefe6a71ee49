using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CloudApiClient;
using FleetViewClient.Helper;
using FMSLib.Models;
using Newtonsoft.Json;

namespace FleetViewClient.Services
{
    /// <summary>
    /// The open document: the loaded config and its tags. The tags live in one collection that
    /// every load refills in place, so whoever holds it always sees the current ones.
    /// </summary>
    public class ConfiguredBindingsManager
    {
        private readonly ObservableCollection<ConfiguredBinding> bindings = new ObservableCollection<ConfiguredBinding>();
        private readonly ApiClient apiClient = new ApiClient();

        public Config config { get; private set; } = new Config { Bindings = new List<ConfiguredBinding>() };

        public ObservableCollection<ConfiguredBinding> GetBindings()
        {
            return bindings;
        }

        public void AddBinding(ConfiguredBinding binding)
        {
            bindings.Add(binding);
        }

        public void RemoveBinding(ConfiguredBinding binding)
        {
            bindings.Remove(binding);
        }

        public void RemoveAllBinding()
        {
            bindings.Clear();
        }

        public ConfiguredBinding GetBinding(string dataTagName)
        {
            return bindings.FirstOrDefault(b => b.DataTagName == dataTagName);
        }

        public string GetTokenString()
        {
            return config.Token;
        }

        public int GetVesselId()
        {
            return config.VesselId;
        }

        /// <summary>
        /// Open takes the whole file: vessel, token and tags. Import takes the tags only, and the
        /// vessel and token in force stay. A file that holds no tag document throws and changes nothing.
        /// </summary>
        public void LoadBindingsFromFile(string file, bool isImportTags = false)
        {
            Config loaded = JsonConvert.DeserializeObject<Config>(File.ReadAllText(file))
                ?? throw new InvalidDataException(file + " holds no tag document.");
            if (!isImportTags)
            {
                config = loaded;
            }
            bindings.Clear();
            foreach (ConfiguredBinding binding in loaded.Bindings ?? new List<ConfiguredBinding>())
            {
                bindings.Add(binding);
            }
        }

        /// <summary>
        /// Writes the current tags into the config and the file; unless isLocal, uploads them too.
        /// 1 on success, 0 where the upload failed.
        /// </summary>
        public int SaveBindingsToFile(string file, bool isLocal = false)
        {
            config.Bindings = bindings.ToList();
            return BindingHelper.SaveBindingsToFile(config, apiClient, file, isLocal);
        }

        /// <summary>
        /// Writes the tags alone, without vessel or token, beside the file: "fms.json" gives
        /// "fms_export.json". Import reads it back.
        /// </summary>
        public void ExportBindingsToFile(string file)
        {
            string exportFile = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_export" + Path.GetExtension(file));
            File.WriteAllText(exportFile, JsonConvert.SerializeObject(new { Bindings = bindings }, Formatting.Indented));
        }

        /// <summary>
        /// True where the component name is invalid (blank, or with a dot, which would add a
        /// segment to every tag name) or taken. Names are unique across component types, so the
        /// name alone decides, not its path; the component being renamed does not count against
        /// itself.
        /// </summary>
        public bool IsExistBindingNamespace(string name, string path, string oldName)
        {
            if (string.IsNullOrWhiteSpace(name) || name.Contains("."))
            {
                return true;
            }
            return name != oldName && bindings.Any(b => b.Namespace == name);
        }

        /// <summary>
        /// True where another tag already has that name; a tag keeping its own name is no clash.
        /// </summary>
        public bool IsExistBindingName(string dataTagName, string newName, string oldName)
        {
            return newName != oldName && bindings.Any(b => b.DataTagName == dataTagName);
        }

        /// <summary>
        /// A component ("type.component") gives each of its tags the new component segment and
        /// Namespace; a tag (its whole name) takes newName as its property, all after the second
        /// segment.
        /// </summary>
        public void RenameBinding(string path, string newName, bool isParent)
        {
            if (isParent)
            {
                foreach (ConfiguredBinding binding in GetComponentBindings(path))
                {
                    string[] segments = binding.DataTagName.Split('.');
                    segments[1] = newName;
                    binding.DataTagName = string.Join(".", segments);
                    binding.Namespace = newName;
                }
            }
            else
            {
                string[] segments = path.Split('.');
                GetBinding(path).DataTagName = segments[0] + "." + segments[1] + "." + newName;
            }
        }

        /// <summary>
        /// Each tag of the component "type.component" takes newType as its first segment and Class.
        /// </summary>
        public void RenameType(string path, string newType)
        {
            foreach (ConfiguredBinding binding in GetComponentBindings(path))
            {
                binding.DataTagName = newType + binding.DataTagName.Substring(binding.DataTagName.IndexOf('.'));
                binding.Class = newType;
            }
        }

        private List<ConfiguredBinding> GetComponentBindings(string path)
        {
            return bindings.Where(b => b.DataTagName.StartsWith(path + ".")).ToList();
        }
    }
}
