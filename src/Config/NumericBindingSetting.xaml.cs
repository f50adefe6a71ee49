/*
 * A labelled numeric text field for one binding setting. When its label is "Channel", each text
 * change that parses as an integer looks the channel up in a Jet OLE DB database. The matching
 * row's unit, range, alarm, tag and description values are pushed into sibling setting controls of
 * the enclosing SettingsPanel. That panel is found in OnVisualParentChanged, so the lookup runs
 * only once the control sits in the expected layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data;
using System.Data.OleDb;

namespace FMSConfig.Config
{
    /// <summary>
    /// Interaction logic for NumericBindingSetting.xaml
    /// </summary>
    public partial class NumericBindingSetting : BindingSettingsUserControl
    {
        private readonly string settingsLabel;
        private readonly string settingsValue;

        /// <summary>
        /// Fixed provider and file path; every lookup opens a new connection with it.
        /// </summary>
        private const string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=D:\Software\System\Setup\Config.mdb";
        private SettingsPanel settingsPanel;

        /// <summary>
        /// Leaves the label and stored value null, so GetSettingKey returns null and the channel
        /// lookup never runs.
        /// </summary>
        public NumericBindingSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Finds the enclosing SettingsPanel by walking a fixed chain of parents. Off that layout,
        /// or once the control is taken out of its panel, no panel is found.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            // Expected chain: this control inside a StackPanel, inside a StackPanel, inside a
            // Grid, whose parent is the SettingsPanel.
            this.settingsPanel = (((this.Parent as StackPanel)?.Parent as StackPanel)?.Parent as Grid)?.Parent as SettingsPanel;
        }

        public NumericBindingSetting(string label, string value)
        {
            this.settingsLabel = label;
            this.settingsValue = value;
            // The fields are set before the text box gets its value, so any text-changed handler
            // that runs when the text is assigned already sees the label.
            InitializeComponent();
            valueTextBox.Text = value;
            this.label.Content = label;
        }

        public override string GetSettingValue()
        {
            double doubleValue;
            // Unparseable text, including blank text, is saved as an empty string; parseable text
            // is returned exactly as typed, so "1e3" stays "1e3".
            if (!double.TryParse(valueTextBox.Text, out doubleValue))
            {
                return "";
            }

            return valueTextBox.Text;
        }

        public override string GetSettingKey()
        {
            return settingsLabel;
        }

        public override void SetSettingValue(string value)
        {
            valueTextBox.Text = value;
        }

        private void OnChannelChanged(object sender, TextChangedEventArgs e)
        {
            string channelValue = ((TextBox)sender).Text;

            // Every other label leaves this handler doing nothing.
            if (this.settingsLabel == "Channel")
            {
                int inputChannel;

                // Runs on every change: typing 1 then 2 queries channel 1, then channel 12, while
                // "12a", "1.5" or empty text trigger no query.
                if (int.TryParse(channelValue, out inputChannel))
                {
                    // Null until the control is placed in the expected layout, for example while
                    // the constructor assigns the initial text.
                    if (this.settingsPanel != null)
                    {
                        // Deferred query over the panel's children, matched by GetSettingKey; each
                        // lookup below re-evaluates it against the current children.
                        var relatedSettings = this.settingsPanel.settingsPanel.Children.OfType<UIElement>().Where(c => new List<string> { "Unit", "Min", "Max", "AlarmLimit", "AlarmLow", "Description", "TagName", "Decimal Round Digit" }.Contains((c as BindingSettingsUserControl).GetSettingKey()));

                        string queryString = "SELECT * FROM Channels WHERE Number=?";
                        using (OleDbConnection connection = new OleDbConnection(connectionString))
                        using (OleDbCommand command = new OleDbCommand(queryString, connection))
                        {
                            // OLE DB binds ? placeholders by position, so the parameter name is
                            // not matched against the query text.
                            command.Parameters.AddWithValue("@Number", inputChannel);
                            try
                            {
                                connection.Open();
                                using (OleDbDataReader reader = command.ExecuteReader())
                                {
                                    // If several rows share the number, each row overwrites the
                                    // previous one and the last row's values remain; with no row,
                                    // the siblings are left unchanged.
                                    while (reader.Read())
                                    {
                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Unit").FirstOrDefault();
                                            // Column-to-setting map: EngUnits goes to Unit, and
                                            // below EnginLow to Min, EnginHig to Max, LimitHig to
                                            // AlarmLimit, LimitLow to AlarmLow, then TagName and
                                            // Description by the same name.
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["EngUnits"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Min").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["EnginLow"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Max").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["EnginHig"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "AlarmLimit").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["LimitHig"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "AlarmLow").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["LimitLow"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "TagName").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["TagName"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Description").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue(reader["Description"].ToString());
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Color").FirstOrDefault();
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue("");
                                        }

                                        {
                                            var setting = relatedSettings.Where(s => (s as BindingSettingsUserControl).GetSettingKey() == "Decimal Round Digit").FirstOrDefault();
                                            // Decimal Round Digit is cleared rather than filled
                                            // from the row.
                                            if (setting != null) (setting as BindingSettingsUserControl).SetSettingValue("");
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures to open, query or read are reported in a message box
                                // and leave any siblings already written as they are.
                                MessageBox.Show(ex.Message);
                            }
                        }
                    }
                }
            }
        }
    }
}
