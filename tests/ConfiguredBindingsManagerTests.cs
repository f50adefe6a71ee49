/*
 * Tests how ConfiguredBindingsManager renames, retypes, validates, loads, imports, exports and
 * saves bindings, and how ConfiguredBinding handles settings and copies. The tests build bindings
 * from dotted "class.component.property" names through small helpers, and the file tests write
 * JSON configs into a temporary folder. Ordered array asserts rely on GetBindings keeping the
 * order in which bindings were added or loaded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FleetViewClient.Services;
using FMSLib.Bindings;
using FMSLib.Models;
using Newtonsoft.Json;
using Xunit;

namespace FMSConfig.Tests
{
    public class ConfiguredBindingsManagerTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own fresh
        /// folder and file names like "fms.json" do not collide between tests.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// Builds a numeric on-change binding whose Class and Namespace come from the dotted name,
        /// e.g. "tank.T1.Level" gives Class "tank" and Namespace "T1". A name with no dot throws
        /// here because segments[1] does not exist.
        /// </summary>
        private static ConfiguredBinding Tag(string dataTagName)
        {
            string[] segments = dataTagName.Split('.');
            return new ConfiguredBinding { DataTagName = dataTagName, Class = segments[0], Namespace = segments[1], ValueType = ValueType.NUMBER, BindingType = BindingType.ON_CHANGE };
        }

        private static ConfiguredBindingsManager ManagerWith(params string[] dataTagNames)
        {
            var manager = new ConfiguredBindingsManager();
            foreach (string name in dataTagNames)
            {
                manager.AddBinding(Tag(name));
            }
            return manager;
        }

        private string WriteConfig(string name, Config config)
        {
            string file = Path.Combine(folder, name);
            File.WriteAllText(file, JsonConvert.SerializeObject(config));
            return file;
        }

        private static string[] Names(ConfiguredBindingsManager manager)
        {
            return manager.GetBindings().Select(b => b.DataTagName).ToArray();
        }

        [Fact]
        public void RenamingAComponentRenamesItsTagsAndRenamingATagRenamesItsProperty()
        {
            // "tank.T10.Level" shares the text prefix "tank.T1" and must stay untouched, which
            // shows component matching is by whole segment.
            var manager = ManagerWith("tank.T1.Level", "tank.T1.Temp", "tank.T10.Level");

            // With true, the first argument names a component ("class.component"), and all of its
            // tags get the new component name and Namespace.
            manager.RenameBinding("tank.T1", "T9", true);
            // With false, the first argument is a full tag name and only its last segment changes.
            // This relies on the previous rename having produced "tank.T9.Level".
            manager.RenameBinding("tank.T9.Level", "Volume", false);

            Assert.Equal(new[] { "tank.T9.Volume", "tank.T9.Temp", "tank.T10.Level" }, Names(manager));
            Assert.Equal(new[] { "T9", "T9", "T10" }, manager.GetBindings().Select(b => b.Namespace));
        }

        [Fact]
        public void ChangingAComponentTypeRetypesOnlyThatComponentsTags()
        {
            var manager = ManagerWith("tank.T1.Level", "tank.T1.Temp", "tank.T2.Level");

            // Only Class and the first segment change, and only for tags of component T1. T2 stays
            // "tank".
            manager.RenameType("tank.T1", "silo");

            Assert.Equal(new[] { "silo.T1.Level", "silo.T1.Temp", "tank.T2.Level" }, Names(manager));
            Assert.Equal(new[] { "silo", "silo", "tank" }, manager.GetBindings().Select(b => b.Class));
        }

        [Fact]
        public void ComponentNamesMustBeFreeAcrossTypesAndValid()
        {
            var manager = ManagerWith("tank.T1.Level", "engine.E1.Speed");

            // True means the name cannot be used. "E1" is rejected even though it belongs to
            // another type, "engine".
            Assert.True(manager.IsExistBindingNamespace("E1", "tank.E1", ""));
            // Blank names and names containing a dot are rejected. A dot would break the
            // three-segment tag name.
            Assert.True(manager.IsExistBindingNamespace(" ", "", ""));
            Assert.True(manager.IsExistBindingNamespace("T.2", "", ""));
            Assert.False(manager.IsExistBindingNamespace("T2", "", ""));
            // "T1" is already taken, yet the result is false because it matches the third
            // argument.
            Assert.False(manager.IsExistBindingNamespace("T1", "tank.T1", "T1"));
        }

        [Fact]
        public void TagNamesMustBeFreeExceptTheTagsOwn()
        {
            var manager = ManagerWith("tank.T1.Level", "tank.T1.Temp");

            // "Temp" clashes with a sibling tag, while "Level" passes because it equals the third
            // argument.
            Assert.True(manager.IsExistBindingName("tank.T1.Temp", "Temp", "Level"));
            Assert.False(manager.IsExistBindingName("tank.T1.Volume", "Volume", "Level"));
            Assert.False(manager.IsExistBindingName("tank.T1.Level", "Level", "Level"));
        }

        [Fact]
        public void OpenTakesTheVesselAndImportKeepsIt()
        {
            string opened = WriteConfig("fms.json", new Config { VesselId = 7, VesselName = "Seven", Token = "t7", Bindings = new List<ConfiguredBinding> { Tag("tank.T1.Level") } });
            string imported = WriteConfig("other.json", new Config { VesselId = 9, VesselName = "Nine", Token = "t9", Bindings = new List<ConfiguredBinding> { Tag("engine.E1.Speed"), Tag("engine.E1.Load") } });
            var manager = new ConfiguredBindingsManager();
            // The list reference is captured before loading so that the import can be checked to
            // refill this same collection rather than replace it.
            var live = manager.GetBindings();

            manager.LoadBindingsFromFile(opened);
            Assert.Equal(new object[] { 7, "Seven", "t7" }, new object[] { manager.GetVesselId(), manager.config.VesselName, manager.GetTokenString() });

            // Import (true) swaps in the file's bindings, with T1 gone and both E1 tags present,
            // but keeps the vessel id, name and token from the earlier open.
            manager.LoadBindingsFromFile(imported, true);
            Assert.Equal(new object[] { 7, "Seven", "t7" }, new object[] { manager.GetVesselId(), manager.config.VesselName, manager.GetTokenString() });
            Assert.Same(live, manager.GetBindings());
            Assert.Equal(new[] { "engine.E1.Speed", "engine.E1.Load" }, Names(manager));

            string empty = Path.Combine(folder, "empty.json");
            // The JSON literal null deserializes to no config, so loading throws
            // InvalidDataException, and the previously opened vessel stays in place.
            File.WriteAllText(empty, "null");
            Assert.Throws<InvalidDataException>(() => manager.LoadBindingsFromFile(empty));
            Assert.Equal("Seven", manager.config.VesselName);
        }

        [Fact]
        public void ExportWritesTheTagsAloneBesideTheFileForImport()
        {
            string file = WriteConfig("fms.json", new Config { VesselId = 7, Token = "t7", Bindings = new List<ConfiguredBinding> { Tag("tank.T1.Level") } });
            var manager = new ConfiguredBindingsManager();
            manager.LoadBindingsFromFile(file);

            // Export writes beside the source with "_export" added before the extension, so
            // "fms.json" becomes "fms_export.json".
            manager.ExportBindingsToFile(file);

            string exported = Path.Combine(folder, "fms_export.json");
            // The exported file holds tags only: neither the vessel id nor the token text appear.
            Assert.DoesNotContain("VesselId", File.ReadAllText(exported));
            Assert.DoesNotContain("t7", File.ReadAllText(exported));
            var importer = ManagerWith("engine.E1.Speed");
            // The importer's own E1 binding is replaced, leaving just the exported tag.
            importer.LoadBindingsFromFile(exported, true);
            Assert.Equal(new[] { "tank.T1.Level" }, Names(importer));
        }

        [Fact]
        public void LocalSaveIsReadBackByOpen()
        {
            string file = WriteConfig("fms.json", new Config { VesselId = 3, VesselName = "Three", Token = "t3" });
            var manager = new ConfiguredBindingsManager();
            manager.LoadBindingsFromFile(file);
            var tag = Tag("tank.T1.Level");
            tag.Settings["Channel"] = "12";
            manager.AddBinding(tag);

            // With the one added binding, the save reports 1.
            Assert.Equal(1, manager.SaveBindingsToFile(file, true));

            // Enums are written by name rather than as numbers, and the reopen below still reads
            // them back.
            Assert.Contains("\"ON_CHANGE\"", File.ReadAllText(file));
            var reopened = new ConfiguredBindingsManager();
            reopened.LoadBindingsFromFile(file);
            Assert.Equal(new object[] { 3, "t3" }, new object[] { reopened.GetVesselId(), reopened.GetTokenString() });
            Assert.Equal("12", reopened.GetBinding("tank.T1.Level").GetStringSetting("Channel", "0"));
        }

        [Fact]
        public void SettingsAreNeverNullAndADeepCopyOwnsItsSettings()
        {
            // An explicit null for Settings still yields an empty, usable dictionary, so a missing
            // key falls back to the given default "5".
            var binding = JsonConvert.DeserializeObject<ConfiguredBinding>("{\"DataTagName\":\"tank.T1.Level\",\"Settings\":null}");
            Assert.Equal("5", binding.GetStringSetting("Timeout", "5"));

            var copy = binding.MakeDeepCopy();
            // Adding to the copy's settings must leave the original's empty, which proves the copy
            // owns a separate dictionary.
            copy.Settings.Add("Static Value", "P");

            Assert.Empty(binding.Settings);
            Assert.Equal("P", copy.GetStringSetting("Static Value", ""));
        }
    }
}
