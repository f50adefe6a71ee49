/*
 * Shows and saves the settings of one configured binding. LoadSettings fetches the binding by
 * attribute, fills the type combo with the types valid for its value type, and rebuilds the
 * setting controls. Picking another type from the open drop-down changes the binding's type and
 * reloads the panel. Saving, after confirmation, copies each control's key and value into the
 * binding and writes the bindings to json\fms.json.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FleetViewClient.Services;
using FMSLib.Bindings;
using FMSLib.Models;
using FMSConfig.Services;


namespace FMSConfig.Config
{
	/// <summary>
	/// Interaction logic for SettingsPanel.xaml
	/// </summary>
	public partial class SettingsPanel : System.Windows.Controls.UserControl
	{
		readonly SettingsControlFactory settingsFactory;
		readonly ConfiguredBindingsManager bindingsManager;
		readonly ObservableCollection<BindingType> bindingOptions;
		readonly List<BindingSettingsUserControl> activeSettings;
		ConfiguredBinding activeBinding;
		/// <summary>
		/// This is true while LoadSettings refills the combo, so the selection events raised by
		/// Clear and SelectedItem are not taken as user choices.
		/// </summary>
		bool clearing;
		const string CONFIG_FILE = "json\\fms.json";

		public SettingsPanel()
		{
			InitializeComponent();
			activeSettings = new List<BindingSettingsUserControl>();
			bindingsManager = (ConfiguredBindingsManager)Container.Services.GetService(typeof(ConfiguredBindingsManager));
			bindingOptions = new ObservableCollection<BindingType>();
			settingsFactory = new SettingsControlFactory(bindingsManager);
			bindingOptionsBox.ItemsSource = bindingOptions;
			bindingOptionsBox.SelectionChanged += OnBindingOptionsSelectionChanged;
		}

		private void OnBindingOptionsSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (clearing)
            {
                return;
            }

            // Selection changes made while the drop-down is closed are ignored.
            if (!bindingOptionsBox.IsDropDownOpen)
            {
                return;
            }

            if (e.AddedItems.Count == 0)
			{
				return;
			}
			
            var newBindingType = (BindingType)e.AddedItems[0];

            // activeBinding is null until LoadSettings has run once. Reloading the same attribute
            // rebuilds the controls for the new type.
            activeBinding.BindingType = newBindingType;
            LoadSettings(activeBinding.DataTagName);
		}

		public void LoadSettings(string attribute)
		{
			clearing = true;
			var binding = bindingsManager.GetBinding(attribute);
			activeBinding = binding;
			IReadOnlyCollection<BindingType> bindingOptionsInReadOnly = settingsFactory.GetBindingOptions(binding.ValueType);
			bindingOptions.Clear();
			foreach (BindingType bindingType in bindingOptionsInReadOnly)
			{
				bindingOptions.Add(bindingType);
			}
			bindingOptionsBox.SelectedItem = binding.BindingType;
			// activeSettings mirrors the panel's children, so Save reads exactly the controls on
			// screen.
			IReadOnlyCollection<BindingSettingsUserControl> settingsInReadOnly = settingsFactory.GetBindingSettings(attribute, binding.BindingType);
			activeSettings.Clear();
			settingsPanel.Children.Clear();
			foreach (BindingSettingsUserControl control in settingsInReadOnly)
			{
				settingsPanel.Children.Add(control);
				activeSettings.Add(control);
			}
			clearing = false;
		}

		private void SaveClick(object sender, RoutedEventArgs e)
		{
			if (System.Windows.MessageBox.Show("Do you want to change configuration to this vessel? (this action cannot be undo", "Confirm", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
			{
				// Settings are gathered apart and replace the binding's only after every value
				// passes, so a rejected Timeout leaves the binding as it was and nothing is saved.
				var settings = new Dictionary<string, string>();
				foreach (BindingSettingsUserControl setting in activeSettings)
				{
					string settingKey = setting.GetSettingKey();
					string settingValue = setting.GetSettingValue();
					if (settingKey == "Timeout")
					{
						double timeOut;
						// A Timeout that does not parse (the control gives "" then) is rejected, and
						// so are parsed values below 1, e.g. "0.5".
						if (!double.TryParse(settingValue, out timeOut) || timeOut < 1)
						{
							System.Windows.MessageBox.Show("Timeout of " + activeBinding.DataTagName + " must not be less than 1");
							return;
						}
					}
					// If two controls share a key, the later value overwrites the earlier one.
					settings[settingKey] = settingValue;
				}
				activeBinding.Settings = settings;
				bindingsManager.SaveBindingsToFile(CONFIG_FILE, true);
			}
		}
	}
}
