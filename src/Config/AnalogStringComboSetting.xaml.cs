/*
 * Edits a list of number-to-string pairs as one setting whose value is a JSON array. The
 * constructor binds an observable collection to the list box and seeds it from the given JSON. The
 * Add and Delete handlers change that collection, and GetSettingValue serializes the same
 * collection back, so the saved string mirrors what the list shows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FMSLib.Bindings;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace FMSConfig.Config
{
    /// <summary>
    /// Interaction logic for AnalogStringComboSetting.xaml
    /// </summary>
    public partial class AnalogStringComboSetting : BindingSettingsUserControl
    {
        private readonly string key;
        private readonly ObservableCollection<AnalogStringCombo> value;

        public AnalogStringComboSetting(string key, string value)
        {
            InitializeComponent();
            this.key = key;
            label.Content = key;

            this.value = new ObservableCollection<AnalogStringCombo>();
            valueListBox.ItemsSource = this.value;
            SetSettingValue(value);
        }

        public override string GetSettingKey()
        {
            return key;
        }

        public override string GetSettingValue()
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Appends the parsed entries without clearing the collection, so calling it twice with a
        /// one-entry array lists that entry twice.
        /// </summary>
        public override void SetSettingValue(string value)
        {
            var entries = LoadFromJsonString(value);
            foreach (var entry in entries)
            {
                this.value.Add(entry);
            }
        }

        private AnalogStringCombo[] LoadFromJsonString(string value)
        {
            var result = JsonConvert.DeserializeObject<AnalogStringCombo[]>(value);
            // A JSON null deserializes to null, and substituting an empty array keeps
            // SetSettingValue's loop harmless.
            return result != null ? result : new AnalogStringCombo[0];
        }


        private void AddSelect(object sender, RoutedEventArgs e)
        {
            double numberValue;
            var stringValue = stringTextBox.Text;
            var numberValueStr = numberTextBox.Text;

            // Parsed with the current culture's number format; the string part is taken as typed,
            // even when it is empty.
            if (!double.TryParse(numberValueStr, out numberValue))
            {
                System.Windows.MessageBox.Show("Cannot parse number value");
                return;
            } 
            // Numeric values must be unique: with 1.5 already listed, entering "1.50" parses to
            // 1.5 and is rejected.
            if (value.Any( v => v.NumericValue == numberValue))
            {
                System.Windows.MessageBox.Show("This number value's already existed");
                return;
            }

            var newValue = new AnalogStringCombo
            {
                NumericValue = numberValue,
                StringValue = stringValue
            };

            value.Add(newValue);
        }
        private void DeleteSelect(object sender, RoutedEventArgs e)
        {
            var toRemove = (AnalogStringCombo)valueListBox.SelectedItem;
            value.Remove(toRemove);
        }

    }
}
