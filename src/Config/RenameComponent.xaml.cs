/*
 * Lets the user edit an item's Attribute text. For parent nodes only, it asks the bindings manager
 * to rename the type at Attribute.Name to the trimmed text. Other items simply close with true.
 * Typed characters are limited to word characters, slash, whitespace and hyphen.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using FleetViewClient.Services;

namespace FMSConfig.Config
{
	/// <summary>
	/// Interaction logic for RenameComponent.xaml
	/// </summary>
	public partial class RenameComponent : Window
	{
		public readonly BindingTreeViewModel OldItem;
		private readonly ConfiguredBindingsManager BindingsManager;
		private bool IsValidName;

		public RenameComponent(BindingTreeViewModel oldItem)
		{
			InitializeComponent();
			OldItem = oldItem;
			NewNodeNameTextBox.Text = oldItem.Attribute;
			BindingsManager = (ConfiguredBindingsManager) Container.Services.GetService(typeof(ConfiguredBindingsManager));
			IsValidName = true;
		}

		private void NewNodeNameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				OnChangeComponentType();
			}
		}

		private void OK_Button_Click(object sender, RoutedEventArgs e)
		{
			OnChangeComponentType();
		}

		private void OnChangeComponentType()
		{
			if (IsValidName)
			{
				string tagName = NewNodeNameTextBox.Text.Trim();
				if (OldItem.IsParentNode())
				{
					// The old key joins Attribute and Name with a dot. For example, "Engine" and
					// "Pump1" give "Engine.Pump1".
					BindingsManager.RenameType(OldItem.Attribute + "." + OldItem.Name, tagName);
				}

				DialogResult = true;
			}
		}

		private void NewNodeNameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
		}

		private void NewNodeNameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// The regex tests only the newly typed text, not the whole box. Marking the event
			// handled drops the rejected characters before they reach the box.
			Regex regex = new Regex("^[\\w/\\s-]+$");
			if (!regex.IsMatch(e.Text))
			{
				e.Handled = true;
			}
		}
	}
}
