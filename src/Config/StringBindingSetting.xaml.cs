/*
 * A text-box editor for one string setting. The label text also serves as the setting key, and the
 * box holds the value, which SetSettingValue replaces.
 */
using FMSLib.Bindings;
using System.Windows;
using System.Windows.Controls;

namespace FMSConfig.Config
{
	/// <summary>
	/// Interaction logic for StringBindingSetting.xaml
	/// </summary>
	public partial class StringBindingSetting : BindingSettingsUserControl
	{
		readonly string settingsLabel;
		readonly string settingsValue;

		/// <summary>
		/// With this constructor the label field is never set, so GetSettingKey returns null.
		/// </summary>
		public StringBindingSetting()
		{
			InitializeComponent();
		}

		public StringBindingSetting(string label, string value)
		{
			settingsLabel = label;
			settingsValue = value;
			InitializeComponent();
			valueTextBox.Text = value;
			this.label.Content = label;
		}

		public override string GetSettingValue()
		{
			// Returns whatever is currently in the box, including edits, not the value given to
			// the constructor.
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
	}
}
