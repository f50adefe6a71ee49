/*
 * Edits a vessel's tag bindings as a two-level WPF tree: components (binding namespaces) at the
 * root and their tags beneath. A ConfiguredBindingsManager, registered in Container.Services, owns
 * the bindings. The control reads its collection and, after each change, rebuilds TreeItems
 * through ReloadTree, whose setter raises PropertyChanged for the XAML bound to this control as
 * DataContext. Component types and their default properties come from json\platforms.json, and
 * name prefixes per type from json\prefix.json. Every user action (add, copy/paste, rename, delete
 * locally or on the server, import, save, upload) goes through the manager and then reloads the
 * tree.
 */
using System;
using System.Windows;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using FMSLib.Bindings;
using System.ComponentModel;
using FMSLib.Models;
using System.Net;
using System.Windows.Controls;
using System.Timers;
using CloudApiClient.Http;
using Newtonsoft.Json.Linq;
using System.Windows.Input;
using Syncfusion.Windows.Tools.Controls;
using Newtonsoft.Json.Serialization;
using FleetViewClient.Services;
using FMSConfig.Config;
using System.Reflection;
using log4net;
using FleetViewClient.Models;
using System.Text.RegularExpressions;
using FMSConfig.Services;
using FMSLib;
using IO = System.IO;
using System.Windows.Threading;

namespace FMSConfig
{
    /// <summary>
    /// Interaction logic for ConfigTab.xaml
    /// </summary>
    public partial class ConfigTab : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The logger is named after this class, taken from the declaring type of the static
        /// initializer.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const string JSON_FILTER = "Text files (*.JSON)|*.JSON|All files (*.*)|*.*";
        /// <summary>
        /// Sentinel first entry of StandardNames. GetDefaultBindingType and
        /// PropertyNameSelector_SelectionChanged compare DataTagName against it to tell a typed
        /// name from a template name.
        /// </summary>
        private const string CREATE_CUSTOM_PROPERTY_NAME = "Create a custom name";

        /// <summary>
        /// Points at the manager's collection, and ReloadTree re-fetches it after each rebuild.
        /// Copy and delete find bindings here by matching a tree node's Attribute to DataTagName.
        /// </summary>
        public ObservableCollection<ConfiguredBinding> bindings;
        /// <summary>
        /// Template properties read from json\platforms.json, plus any added at runtime. Class
        /// groups them by component type, and AddNewProperty writes the whole list back to the
        /// file.
        /// </summary>
        private List<ConfiguredBinding> bindingDefinitions;
        /// <summary>
        /// Stays null until LoadPlatformType or OnAddPlatformClick fills it; each entry pairs a
        /// component type with one prefix name.
        /// </summary>
        private List<PrefixPlatform> bindingPrefixs;
        /// <summary>
        /// Only DeleteOnlineTag uses the web client and endpoints.
        /// </summary>
        private readonly CloudApiClient.Http.WebClient webClient;
        private readonly Endpoints endpoint;
        private SettingsControlFactory settingsFactory;
        /// <summary>
        /// These relative paths resolve against the process's current directory, not the
        /// executable's folder.
        /// </summary>
        private const string CONFIG_FILE = @"json\fms.json";
        private const string TEMPLATE_FILE = @"json\platforms.json";
        private const string PREFIX_FILE = @"json\prefix.json";
        /// <summary>
        /// Replaced on every copy and kept afterwards, so one copy can be pasted any number of
        /// times.
        /// </summary>
        private TreeObjectCollection CopiedItems = new TreeObjectCollection();
        

        private string _VesselName;

        public ConfigTab()
        {
            // TreeItems gets an empty collection before InitializeComponent, so tree bindings
            // never see null.
            this.treeItems = new ObservableCollection<BindingTreeViewModel>();
            this.BindingManager = new ConfiguredBindingsManager();
            Container.Services.AddService(typeof(ConfiguredBindingsManager), this.BindingManager);
            // InitializeComponent must run before bindingsTree and the selectors are touched
            // below.
            this.InitializeComponent();
            // With DataContext set to this control, XAML paths such as TreeItems, StandardNames
            // and VesselName resolve against its properties.
            this.DataContext = this;
            this.webClient = new CloudApiClient.Http.WebClient();
            this.endpoint = new Endpoints();
            // This collection is still empty here; LoadConfig fills it once Loaded fires.
            this.bindings = this.BindingManager.GetBindings();
            this.bindingsTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(this.PlatformsBox_SelectedItemChanged);
            this.bindingsTree.KeyDown += new System.Windows.Input.KeyEventHandler(this.OnKeyDown);
            this.settingsFactory = new SettingsControlFactory(this.BindingManager);
            // The Ctrl+C and Ctrl+V commands are bound on the tree only, so they act only while
            // keyboard focus is inside it.
            RoutedCommand command = new RoutedCommand();
            command.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
            this.bindingsTree.CommandBindings.Add(new System.Windows.Input.CommandBinding(command, this.OnCopied));

            command = new RoutedCommand();
            command.InputGestures.Add(new KeyGesture(Key.V, ModifierKeys.Control));
            this.bindingsTree.CommandBindings.Add(new System.Windows.Input.CommandBinding(command, this.OnPasted));
            // LoadTemplate adds to this list, so it must exist before the LoadTemplate call below.
            this.bindingDefinitions = new List<ConfiguredBinding>();


            this.Loaded += ConfigTab_Loaded;
            this.LoadTemplate();
            // The property selector shows each ConfiguredBinding by its DataTagName.
            this.propertyNameSelector.DisplayMemberPath = "DataTagName";
           
        }
        /// <summary>
        /// Pastes each copied item in one of two ways. A copied component asks for a new namespace
        /// and re-creates its tags with the second name segment replaced: "tank.T1.level" with
        /// namespace "T2" becomes "tank.T2.level". A copied tag takes its platform and component
        /// segments from the selected target node. A failing item is logged and skipped, and the
        /// tree is rebuilt once at the end.
        /// </summary>
        private void OnPasted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // CopiedItems starts empty, so pasting before any copy adds nothing.
            foreach (BindingTreeViewModel copiedItem in this.CopiedItems)
            {
                try
                {
                    // Only root nodes get Children from ReloadTree, so a non-empty Children list
                    // marks a copied component rather than a tag.
                    if (copiedItem.Children != null && copiedItem.Children.Count() != 0)
                    {
                        NewNodeInfo ni = new NewNodeInfo();
                        // The dialog is shown once per copied component; cancelling it skips that
                        // component's tags.
                        bool? isOK = ni.ShowDialog();
                        if (isOK == true)
                        {
                            foreach (var item in copiedItem.Children)
                            {
                                // The second segment must exist; a tag name without a dot throws
                                // here, and the catch below logs it.
                                string[] atts = item.Attribute.Split('.');
                                atts[1] = ni.GetNamespace();
                                ConfiguredBinding cb = new ConfiguredBinding()
                                {
                                    BindingType = item.BindingType.Value,
                                    DataTagName = String.Join(".", atts),
                                    Namespace = atts[1],
                                    ValueType = item.ValueType.Value,
                                    Settings = item.settings
                                };
                                this.BindingManager.AddBinding(cb);

                            }
                        }



                    }
                    else
                    {
                        // The paste target is the currently selected node. With nothing selected,
                        // target is null and the throw is caught and logged.
                        BindingTreeViewModel target = (BindingTreeViewModel)this.bindingsTree.SelectedItem;
                        string[] atts = copiedItem.Attribute.Split('.');
                        string[] attsTarget = target.Attribute.Split('.');
                        atts[0] = attsTarget[0]; //Get platform part only
                        // A tag target has at least three segments, e.g. "tank.T2.level", so the
                        // component is its second segment. A root target's Attribute is only the
                        // platform, e.g. "tank".
                        if (attsTarget.Length > 1)
                        {
                            atts[1] = attsTarget[1]; //Get component part only
                            ConfiguredBinding cb = new ConfiguredBinding()
                            {
                                BindingType = copiedItem.BindingType.Value,
                                DataTagName = String.Join(".", atts),
                                Namespace = atts[1],
                                ValueType = copiedItem.ValueType.Value,
                                Settings = copiedItem.settings

                            };

                            this.BindingManager.AddBinding(cb);

                        }
                        else
                        {
                            // A root node's Name is its namespace, so pasting "tank.T1.level" onto
                            // root "T2" (Attribute "tank") yields "tank.T2.level".
                            atts[1] = target.Name; //Get component part only
                            ConfiguredBinding cb = new ConfiguredBinding()
                            {
                                BindingType = copiedItem.BindingType.Value,
                                DataTagName = String.Join(".", atts),
                                Namespace = atts[1],
                                ValueType = copiedItem.ValueType.Value,
                                Settings = copiedItem.settings
                            };

                            this.BindingManager.AddBinding(cb);
                        }

                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            this.ReloadTree();
        }

        /// <summary>
        /// Captures the tree's multi-selection into a fresh CopiedItems. Each item, and each child
        /// of a component, gets the settings of its live binding attached to it, for OnPasted to
        /// reuse.
        /// </summary>
        private void OnCopied(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.CopiedItems = new TreeObjectCollection();

            foreach (BindingTreeViewModel item in this.bindingsTree.SelectedItems)
            {
               // The settings are captured at copy time from the live bindings, as copies of their
               // own, so later edits to the source tag do not reach the paste. A component's tags
               // are captured with it. Root nodes match no tag and get null settings.
               var settings = bindings.Where(w => w.DataTagName == item.Attribute)
                    .Select(s => new Dictionary<string, string>(s.Settings))
                    .FirstOrDefault();
                item.settings = settings;
                if (item.Children != null)
                {
                    foreach (BindingTreeViewModel child in item.Children)
                    {
                        child.settings = bindings.Where(w => w.DataTagName == child.Attribute)
                            .Select(s => new Dictionary<string, string>(s.Settings))
                            .FirstOrDefault();
                    }
                }
                this.CopiedItems.Add(item);
            }
        }

        /// <summary>
        /// WPF can raise Loaded again when the control re-enters the visual tree, and each time the
        /// bindings are re-read from json\fms.json.
        /// </summary>
        private void ConfigTab_Loaded(object sender, RoutedEventArgs e)
        {
            this.LoadConfig();
        }

        /// <summary>
        /// Switches the side panel by node kind. A component node shows the add-property controls.
        /// A tag node shows the edit controls, with its settings loaded by full tag name.
        /// </summary>
        private void PlatformsBox_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            BindingTreeViewModel item = (BindingTreeViewModel) this.bindingsTree.SelectedItem;
            if (item == null)
                return;
            this.AddPropertyLabel.Content = "Add Property to " + item.Name;
            if (item.Children != null && item.Children.Count() != 0)
            {
                this.addPropertyControls.Visibility = Visibility.Visible;
                this.editPropertyControls.Visibility = Visibility.Collapsed;
                this.valueTypeSelector.ItemsSource = new List<FMSLib.Bindings.ValueType>()
                {
                  FMSLib.Bindings.ValueType.NUMBER,
                  FMSLib.Bindings.ValueType.GEO_LOCATION,
                  FMSLib.Bindings.ValueType.STRING

                };

                // The property list is the sentinel followed by template properties of this
                // component's type (the root's Attribute, e.g. "tank") that are not yet children,
                // sorted by name. With template properties level and volume and child "level"
                // present, the list is [custom, volume].
                this.StandardNames = new List<ConfiguredBinding>()
                {
                    new ConfiguredBinding() {
                        DataTagName = CREATE_CUSTOM_PROPERTY_NAME }
                };
                var existedNames = item.Children.Select(c => c.Name);
                this.StandardNames.AddRange(this.bindingDefinitions.Where(b => b.Class == item.Attribute && !existedNames.Contains(b.DataTagName)).OrderBy(b => b.DataTagName));
                this.propertyNameSelector.Items.Refresh();
                // Index 0 selects the custom-name entry.
                this.propertyNameSelector.SelectedIndex = 0;

            }
            else
            {
                this.addPropertyControls.Visibility = Visibility.Collapsed;
                this.editPropertyControls.Visibility = Visibility.Visible;
              
                // The settings panel is keyed by the tag's full name, e.g. "tank.T1.level".
                this.settingsPanel.LoadSettings(item.Attribute);
            }

            
        }

        /// <summary>
        /// The Delete key opens the same delete dialog as the menu command.
        /// </summary>
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete) {
                this.OnDeleteTag(null, null);
            }
            
        }

        #region LocalTags

        /// <summary>
        /// Removes each selected tag's binding from the manager only; nothing is written to disk
        /// here.
        /// </summary>
        private void DeleteLocalTag()
        {
            string msg;
            foreach (BindingTreeViewModel item in this.bindingsTree.SelectedItems)
            {
               
                // Deletion stops at the first non-empty parent. Items earlier in the selection are
                // already removed, and the tree is reloaded below.
                if (item.Children != null && item.Children.Count() != 0)
                {
                    msg = "Error. Parent tag is not empty.";
                    System.Windows.MessageBox.Show(msg);
                    break;
                }

                try
                {
                    // First throws when no binding has this name; the catch logs it and the loop
                    // moves on.
                    var del = bindings.Where(b => b.DataTagName == item.Attribute).First();
                    this.BindingManager.RemoveBinding(del);

                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            this.ReloadTree();

        }
        /// <summary>
        /// Deletes each selected tag on the server through a GET to DeleteTagUrl, with the tag
        /// name, vessel id and a bearer token from the manager. The local binding is removed only
        /// when the server answers OK. The bindings file is written whether or not it did.
        /// </summary>
        private void DeleteOnlineTag()
        {
            foreach (BindingTreeViewModel item in this.bindingsTree.SelectedItems)
            {
               
                if (item.Children != null && item.Children.Count() != 0)
                {
                    System.Windows.MessageBox.Show("Error: Parent tag is not empty. Delete all children first.");
                    break;
                }

                try
                {
                    var del = bindings.Where(b => b.DataTagName == item.Attribute).First();
                    Dictionary<string, string> headers = new Dictionary<string, string>()
                    {
                        {"Content-Type", "application/json" },
                        {"Accept", "application/json" },
                        {"Content-encoding", "gzip, deflate"},
                        { "Authorization", "Bearer " + this.BindingManager.GetTokenString()}
                    };
                    // The query values are appended as plain text, e.g.
                    // "?dataTagName=tank.T1.level&VesselId=" plus the manager's vessel id.
                    Tuple<ResponseInfo, string> result = this.webClient.Get(this.endpoint.DeleteTagUrl+"?dataTagName="+del.DataTagName + "&VesselId=" + this.BindingManager.GetVesselId(), headers);

                    if (result.Item1.StatusCode == HttpStatusCode.OK)
                    {
                        this.BindingManager.RemoveBinding(del);
                        this.BindingManager.SaveBindingsToFile(CONFIG_FILE);
                    }
                    this.BindingManager.SaveBindingsToFile(CONFIG_FILE);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
            this.ReloadTree();

        }
        #endregion
        /// <summary>
        /// Loads json\fms.json into the manager and copies its vessel name, which raises
        /// PropertyChanged. Then the tree is rebuilt.
        /// </summary>
        private void LoadConfig()
        {
            this.BindingManager.LoadBindingsFromFile(CONFIG_FILE);
            this.VesselName = this.BindingManager.config.VesselName;
            this.ReloadTree();
        }

        /// <summary>
        /// Drops the platform and component segments: "tank.T1.level.max" gives "level.max". A name
        /// with fewer than three segments gives an empty string.
        /// </summary>
        private string GetAttributeName(ConfiguredBinding binding)
        {
            String[] results = binding.DataTagName.Split('.').Skip(2).ToArray();
            return String.Join(".",results);
        }

        /// <summary>
        /// Returns the platform segment, e.g. "tank" from "tank.T1.level", or the whole name if it
        /// has no dot.
        /// </summary>
        private string GetRootAttributeName(ConfiguredBinding binding)
        {
            return binding.DataTagName.Split('.').First();
        }

        /// <summary>
        /// Groups bindings by Namespace into sorted roots. Each root's Attribute comes from the
        /// first binding in its group, and its children keep their order in the collection. For
        /// "tank.T1.level" and "tank.T1.volume" in namespace "T1", the root is Name "T1", Attribute
        /// "tank", with children "level" and "volume". Children get no Children of their own, which
        /// is how other handlers tell tags apart.
        /// </summary>
        private void ReloadTree()
        {
            this.TreeItems = new ObservableCollection<BindingTreeViewModel>(
                this.bindings
                    .OrderBy(x => x.Namespace)
                    .GroupBy(x => x.Namespace).Select(
                      (x) => new BindingTreeViewModel {
                        Name = x.Key,
                        Attribute = this.GetRootAttributeName(x.First()),
                        ValueType = null,
                        BindingType = null,
                        Children = new ObservableCollection<BindingTreeViewModel>(
                            x.Select(y => new BindingTreeViewModel
                            {
                                Name = GetAttributeName(y),
                                Attribute = y.DataTagName,
                                ValueType = y.ValueType,
                                BindingType = y.BindingType
                            }))
                    }));
            // Re-fetching after the build lets NewDoc build an empty tree from its temporary empty
            // collection, then point the field back at the manager's.
            this.bindings = this.BindingManager.GetBindings();
        }

        /// <summary>
        /// Validates the name and type, rejects a name the manager reports as existing, then adds
        /// one binding per template property of the chosen type. Each is a deep copy named
        /// "&lt;type&gt;.&lt;name&gt;.&lt;property&gt;": type "tank", name "T1", property "level"
        /// gives "tank.T1.level". A prefix typed but not listed is then stored for the type and
        /// saved.
        /// </summary>
        private void OnAddPlatformClick(object sender, RoutedEventArgs e)
        {
            //check availability
            if (this.namespaceTextBox.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show("Component name cannot be blank!");
                return;
            }
            if (this.platformSelector.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show("Component type cannot be blank!");
                return;
            }

            if (this.BindingManager.IsExistBindingNamespace(this.namespaceTextBox.Text, "", ""))
            {
                System.Windows.MessageBox.Show("Duplicated component name or name is invalid!");
                return;
            }
            //Component name must be unique! 
            string selectedComponent = this.platformSelector.Text;
            
            List<ConfiguredBinding> vals = this.bindingDefinitions
                .Where(a => a.Class == selectedComponent)
                .ToList();
            // A type with no template properties gets one placeholder definition,
            // "New_Channel_Value". It is added to the in-memory templates too, so later components
            // of that type also receive it.
            if (vals.Count() == 0)
            {
                ConfiguredBinding val = new ConfiguredBinding()
                {
                    BindingType = BindingType.ON_CHANGE,
                    Class = this.platformSelector.Text,
                    DataTagName = "New_Channel_Value",
                    ValueType = FMSLib.Bindings.ValueType.NUMBER,
                    Namespace = this.platformSelector.Text
                };
                this.bindingDefinitions.Add(val);

                vals.Add(val);
            }
            foreach (ConfiguredBinding item in vals) {
                ConfiguredBinding val = item.MakeDeepCopy();
                val.Class = this.platformSelector.Text;
                val.DataTagName = selectedComponent + "." + this.namespaceTextBox.Text + "." + item.DataTagName;
                val.Namespace = this.namespaceTextBox.Text;
                // For tank components, the prefix text is stored in each binding's settings under
                // "Static Value".
                if (this.platformSelector.Text == "tank" && this.comboboxPlatformType.Text.Length>0) {
                    val.Settings.Add("Static Value", this.comboboxPlatformType.Text);
                    }
                

                this.BindingManager.AddBinding(val);

            }

            this.ReloadTree();

            //New trick for setting preset prefix to component
            if (!comboboxPlatformType.ItemsSource.Cast<string>().Any(item => (item == comboboxPlatformType.Text)))
            {
                if (this.bindingPrefixs == null)
                {
                    this.bindingPrefixs = new List<PrefixPlatform>();
                }

                this.bindingPrefixs.Add(new PrefixPlatform()
                {
                    ClassName = this.platformSelector.Text,
                    PrefixName = this.comboboxPlatformType.Text
                });

                savePrefix();
            }
        }

        /// <summary>
        /// Uses the selected template's binding type when a template entry is chosen and its value
        /// type is unchanged. Otherwise it maps the value type: NUMBER to ON_CHANGE, GEO_LOCATION
        /// to GEO_LOCATION, STRING to STATIC. Any other value type throws, and AddNewProperty's
        /// catch shows the error.
        /// </summary>
        private BindingType GetDefaultBindingType(FMSLib.Bindings.ValueType valueType)
        {
            ConfiguredBinding selectedBinding = this.propertyNameSelector.SelectedValue as ConfiguredBinding;

            if (selectedBinding.DataTagName != CREATE_CUSTOM_PROPERTY_NAME && valueType == selectedBinding.ValueType)
                return selectedBinding.BindingType;

            else
            {
                switch (valueType)
                {
                    case FMSLib.Bindings.ValueType.NUMBER:
                        return BindingType.ON_CHANGE;
                    case FMSLib.Bindings.ValueType.GEO_LOCATION:
                        return BindingType.GEO_LOCATION;
                    case FMSLib.Bindings.ValueType.STRING:
                        return BindingType.STATIC;
                    default:
                        throw new System.IO.InvalidDataException();
                }
            }
        }

        private void OnExportTagsClick(object sender, RoutedEventArgs e)
        {
            ExportTagsToJSON();
        }

        /// <summary>
        /// Export writes to the same json\fms.json path that the save buttons use.
        /// </summary>
        private void ExportTagsToJSON()
        {
            this.BindingManager.ExportBindingsToFile(CONFIG_FILE);
        }

        private void OnImportTagsClick(object sender, RoutedEventArgs e)
        {
            this.ImportTagsFromJSON(true);
            
        }

        /// <summary>
        /// Shared by Import (isImportTags true) and Open (false); the flag is passed to the manager
        /// unchanged. NewDoc clears the current bindings before the load, so a file that fails to
        /// parse still leaves the document emptied.
        /// </summary>
        private void ImportTagsFromJSON(bool isImportTags)
        {
            OpenFileDialog openfile = new OpenFileDialog()
            {
                Title = "Browse JSON Files",
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = "json",
                Filter = "json files (*.json)|*.json",
                FilterIndex = 2,
                RestoreDirectory = true,
                ReadOnlyChecked = true,
                ShowReadOnly = true,
            };

            bool? result = openfile.ShowDialog();
            if (result == true)
            {
                this.NewDoc();
                try
                {
                    this.BindingManager.LoadBindingsFromFile(openfile.FileName, isImportTags);
                }
                catch (Exception ex)
                {
                    // A file that is not a tag document, e.g. json\platforms.json, leaves an empty one.
                    System.Windows.MessageBox.Show("JSON File error: " + openfile.FileName);
                    log.Error(ex.Message);
                }
                // The vessel name and tree are refreshed even after a failed load.
                this.VesselName = this.BindingManager.config.VesselName;
                this.ReloadTree();
            }
           
        }

        private void OnAddNewPropertyClick(object sender, RoutedEventArgs e)
        {
            this.AddNewProperty();
        }

        /// <summary>
        /// Adds one tag under the selected component node. The name's dots become underscores, so
        /// it adds exactly one name segment: root Attribute "tank", Name "T1", text "max.level"
        /// gives "tank.T1.max_level". A name new to this component type is also added to the
        /// templates and written to json\platforms.json.
        /// </summary>
        private void AddNewProperty()
        {
            if (this.valueTypeSelector.SelectedValue == null)
            {
                System.Windows.MessageBox.Show("Please select a value type!");
                return;
            }

            if (this.newProperyNameTextBox.Text.Trim() == "")
            {
                System.Windows.MessageBox.Show("Property name cannot be blank!");
                return;
            }
            this.newProperyNameTextBox.Text = this.newProperyNameTextBox.Text.Replace(".", "_");

            ConfiguredBinding val = new ConfiguredBinding()
            {
                DataTagName = ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Attribute + "." +
                   ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Name + "." + this.newProperyNameTextBox.Text,
                Namespace = ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Name,
                ValueType = (FMSLib.Bindings.ValueType)this.valueTypeSelector.SelectedValue
            };

            // The binding type is chosen before AddBinding, so a value type with no default throws
            // and nothing is added.
            try {

                val.BindingType = this.GetDefaultBindingType((FMSLib.Bindings.ValueType)this.valueTypeSelector.SelectedValue);
                this.BindingManager.AddBinding(val);
                this.ReloadTree();

                //Save new node to JSON template config file for future usage
                if (!this.bindingDefinitions.Any(b => b.DataTagName == this.newProperyNameTextBox.Text && b.Class == ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Attribute))
                {
                    this.bindingDefinitions.Add(new ConfiguredBinding
                    {
                        BindingType = val.BindingType,
                        ValueType = val.ValueType,
                        DataTagName = this.newProperyNameTextBox.Text,
                        Namespace = ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Attribute,
                        Class = ((BindingTreeViewModel)this.bindingsTree.SelectedItem).Attribute

                    });
                    // Null properties are left out of the written template file.
                    string json = JsonConvert.SerializeObject(this.bindingDefinitions, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    System.IO.File.WriteAllText(ConfigTab.TEMPLATE_FILE, json);

                }
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Writes the prefix list to json\prefix.json, then reloads it, which also refreshes the
        /// prefix combobox for the current component type.
        /// </summary>
        private void savePrefix() {

            // Prefixes are loaded only once a component type is picked; load them first, so a save
            // before that writes the stored prefixes back and never a null list.
            if (this.bindingPrefixs == null)
            {
                this.LoadPlatformType();
            }
            string json = JsonConvert.SerializeObject(this.bindingPrefixs, Newtonsoft.Json.Formatting.Indented,
            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            System.IO.File.WriteAllText(ConfigTab.PREFIX_FILE, json);
            this.LoadPlatformType();
        }
        /// <summary>
        /// Reads the component templates. On a read or parse failure, a message is shown and the
        /// empty list is kept, leaving the type selector empty. The selector lists each distinct
        /// Class once, sorted.
        /// </summary>
        private void LoadTemplate()
        {
            var json = "";
            var templates = new List<ConfiguredBinding>();
            try
            {
                json = System.IO.File.ReadAllText(ConfigTab.TEMPLATE_FILE);
                 templates = JsonConvert.DeserializeObject<List<ConfiguredBinding>>(json);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("JSON File error: "+ ConfigTab.TEMPLATE_FILE + ". Cannot add new component.");
                log.Error(ex.Message);
            }
            
            this.bindingDefinitions.AddRange(templates);


            var classes = this.bindingDefinitions.Select(b => b.Class).Distinct()
                .OrderBy(b => b)
                .ToList();

            this.platformSelector.ItemsSource = classes;
        }
        /// <summary>
        /// Reloads prefixes from json\prefix.json, keeping an empty list if the read fails. The
        /// prefix combobox is given those names for the current component type, sorted.
        /// </summary>
        private void LoadPlatformType()
        {


            this.bindingPrefixs = new List<PrefixPlatform>();
            var json = "";
            try
            {
                json = System.IO.File.ReadAllText(ConfigTab.PREFIX_FILE);
                this.bindingPrefixs = JsonConvert.DeserializeObject<List<PrefixPlatform>>(json);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            var prefixNames = new List<string>();
            // The empty source first means the combobox still gets a list when deserialization
            // yields null.
            this.comboboxPlatformType.ItemsSource = new List<string>(0);
            if (this.bindingPrefixs != null)
            {
                prefixNames = this.bindingPrefixs.Where(b => b.ClassName == this.platformSelector.Text)
                                        .Select(b => b.PrefixName)
                                        .OrderBy(b => b)
                                        .ToList();



                comboboxPlatformType.ItemsSource = prefixNames;
            }


        }
        /// <summary>
        /// Ctrl+C here copies the selected node's full name, e.g. "tank.T1.level", to the system
        /// clipboard as text.
        /// </summary>
        void OnBindingsTreeKeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.C && Keyboard.Modifiers == ModifierKeys.Control)
            {
                var treeItem = this.bindingsTree.SelectedItem as BindingTreeViewModel;
                if (treeItem != null)
                {

                    System.Windows.Clipboard.SetText(treeItem.Attribute);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by the VesselName, StandardNames and TreeItems setters, so bindings re-read a
        /// property whenever it is assigned.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ConfiguredBindingsManager BindingManager { get; set; }

        public string VesselName
        {
            get
            {
                return this._VesselName;
            }
            set
            {
                this._VesselName = value;
                this.OnPropertyChanged("VesselName");
            }
        }

        private List<ConfiguredBinding> standardNames;
        private ObservableCollection<BindingTreeViewModel> treeItems;

        public List<ConfiguredBinding> StandardNames
        {
            get => this.standardNames;
            set
            {
                this.standardNames = value;
                this.OnPropertyChanged("StandardNames");
            }
        }

        public ObservableCollection<BindingTreeViewModel> TreeItems
        {
            get => this.treeItems;
            set
            {
                this.treeItems = value;
                this.OnPropertyChanged("TreeItems");
            }
        }

        /// <summary>
        /// Enter in this box adds the property, like the add button.
        /// </summary>
        private void OnNamespaceTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.AddNewProperty();
            }
        }

        private void OnNewProperyNameTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Each typed chunk must be only word characters, '/', whitespace or '-'; anything
            // else, such as '.' or '#', is discarded.
            var regex = new Regex(@"^[\w/\s-]+$");
            
            if (!regex.IsMatch(e.Text))
            {
                e.Handled = true;
            }
        }

        private void PropertyNameSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.propertyNameSelector.SelectedValue == null)
                return;

            // The custom entry shows an empty name box. A template entry fills the hidden box with
            // its name and selects its value type, which keeps GetDefaultBindingType's type match
            // until the user changes the type.
            if ((this.propertyNameSelector.SelectedValue as ConfiguredBinding).DataTagName == CREATE_CUSTOM_PROPERTY_NAME)
            {
                this.newProperyNameTextBox.Text = "";
                this.newProperyNameTextBox.Visibility = Visibility.Visible;
            }
            else
            {
                var template = this.propertyNameSelector.SelectedValue as ConfiguredBinding;
                this.newProperyNameTextBox.Text = template.DataTagName;
                this.newProperyNameTextBox.Visibility = Visibility.Collapsed;
                this.valueTypeSelector.SelectedItem = template.ValueType;
            }
        }

        #region FileEvent
        /// <summary>
        /// The rename dialog receives the selected view model, and the tree is rebuilt only when
        /// the dialog returns true.
        /// </summary>
        private void OnRenameTag(object sender, System.Windows.RoutedEventArgs e)
        {
            var treeItem = this.bindingsTree.SelectedItem as BindingTreeViewModel;

            if (treeItem != null)
            {
                var popup = new RenameNode(treeItem);
               
                bool? result = popup.ShowDialog();

                if (result == true)
                {
                    this.ReloadTree();
                }
            }
        }
        /// <summary>
        /// The dialog is opened for the focused node, but both delete methods act on the whole
        /// multi-selection. A cancelled dialog or mode NONE does nothing.
        /// </summary>
        private void OnDeleteTag(object sender, System.Windows.RoutedEventArgs e)
        {
            var treeItem = this.bindingsTree.SelectedItem as BindingTreeViewModel;
            if (treeItem != null)
            {
                var popup = new DeleteNode(treeItem);

                bool? result = popup.ShowDialog();

                if (result == true && popup.selectedDeleteMode != DeleteMode.NONE) {
                    if (popup.selectedDeleteMode == DeleteMode.LOCAL) {
                        this.DeleteLocalTag();
                    }
                    if (popup.selectedDeleteMode == DeleteMode.ONLINE)
                    {
                        this.DeleteOnlineTag();
                    }
                }
            }
        }

        /// <summary>
        /// The "conning" type fixes both the component name and its prefix to "conning" and
        /// disables the name box. Any other type re-enables input, clears the prefix, loads that
        /// type's prefixes and relabels the name field.
        /// </summary>
        private void platformSelector_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
           //Force load prefix
            //Load COnning if selected
            if (this.platformSelector.Text != null && this.platformSelector.Text == "conning")
            {
                this.namespaceTextBox.IsEnabled = false;
                this.comboboxPlatformType.IsReadOnly = true;
                this.comboboxPlatformType.Text = "conning";
                this.namespaceTextBox.Text = "conning";
                var prefixes = new List<string>() {
                    "conning"
                };

                this.comboboxPlatformType.ItemsSource = prefixes;
            }
            else
            {
                this.comboboxPlatformType.Text = "";
                this.namespaceTextBox.IsEnabled = true;
                this.comboboxPlatformType.IsReadOnly = false;
                this.LoadPlatformType();
                this.labelAddPlatformName.Content = this.platformSelector.Text + " name: ";
            }
        }

        private void comboboxPlatformType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// The chosen prefix is copied into the name box with the caret at its end, so the user can
        /// append to it: prefix "T" then typing "1" gives "T1".
        /// </summary>
        private void onComboboxPlatformTypeDropDownClose(object sender, EventArgs e)
        {
            if (this.comboboxPlatformType.SelectedItem != null)
            {
                this.namespaceTextBox.Text = this.comboboxPlatformType.SelectedItem.ToString();
                
            }
            this.namespaceTextBox.Focus();
            this.namespaceTextBox.SelectionStart = this.namespaceTextBox.Text.Length;
            this.namespaceTextBox.SelectionLength = 0;
        }
        private void updatePlatformName(object sender, System.Windows.Input.TextCompositionEventArgs  e)
        {
        }
        /// <summary>
        /// Each key in the prefix box mirrors the prefix text into the name box.
        /// </summary>
        private void updatePlatformName(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.namespaceTextBox.Text = comboboxPlatformType.Text;
            
        }
        private void expandAutoComplete(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.comboboxPlatformType.IsDropDownOpen = true;
        }
        #endregion FileEvent

        /// <summary>
        /// Asks for confirmation, saves the prefixes, then saves the bindings through the manager.
        /// A result of 0 reports a server error and 1 reports success; any other value shows
        /// nothing.
        /// </summary>
        private void Button_Save_Upload_Click(object sender, RoutedEventArgs e)
        {

            if (MessageBox.Show("Sync tags from this vessel to server? (this action cannot be undo", "Confirm", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }

            // The prefix list is saved before the upload; savePrefix loads it first if no
            // component type was picked yet.
            this.savePrefix();

            int result = this.BindingManager.SaveBindingsToFile(CONFIG_FILE); 
            if (result == 0) {
                System.Windows.MessageBox.Show("Server error. Check log for detail.");
            }
            if (result == 1)
            {
                System.Windows.MessageBox.Show("Saved to server.");
            }
        }

        private void RunClientSoftware(object sender, RoutedEventArgs e)
        {
            // Starts the client by file name alone.
            Process.Start("FleetViewClient.exe");
        }

        private void OnNewDoc(object sender, RoutedEventArgs e)
        {
            this.NewDoc();
        }

        /// <summary>
        /// Clears the manager's bindings, then rebuilds an empty tree; see ReloadTree for how the
        /// field is restored.
        /// </summary>
        private void NewDoc()
        {

            this.BindingManager.RemoveAllBinding();
               
            this.bindings = new ObservableCollection<ConfiguredBinding>();
            this.ReloadTree();
        }

        private void OnSaveButton(object sender, RoutedEventArgs e)
        {
            // Passes true as the second argument, where the upload button calls the overload
            // without it.
            this.BindingManager.SaveBindingsToFile(CONFIG_FILE, true);
        }

        private void OnOpenJSONClick(object sender, RoutedEventArgs e)
        {
            this.ImportTagsFromJSON(false);
        }

        /// <summary>
        /// Component type changes are allowed only from a root node; for any other selected node, a
        /// message is shown instead. The tree is rebuilt when the dialog returns true.
        /// </summary>
        private void OnChangeComponent(object sender, System.Windows.RoutedEventArgs e)
        {
            var treeItem = this.bindingsTree.SelectedItem as BindingTreeViewModel;

            if (treeItem != null && !treeItem.IsParentNode()) {
                System.Windows.MessageBox.Show("You must change component type from parent node.");
                return;
            }
            if (treeItem != null)
            {

                var popup = new RenameComponent(treeItem);

                bool? result = popup.ShowDialog();

                if (result == true)
                {
                    this.ReloadTree();
                }
            }
        }
    }
}
