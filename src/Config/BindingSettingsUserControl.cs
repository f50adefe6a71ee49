/*
 * Base class for the setting editors. Each editor gives its key, returns its current value and
 * accepts a new value.
 */
using System.Windows;
using System.Windows.Controls;

namespace FMSConfig.Config
{
	public abstract class BindingSettingsUserControl : UserControl
	{
        public abstract string GetSettingValue();
		public abstract string GetSettingKey();
        public abstract void SetSettingValue(string value);

	}
}
