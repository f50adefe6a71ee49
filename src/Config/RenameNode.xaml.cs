/*
 * Renames a tree item, starting from its Name. Every edit checks whether the new name already
 * exists, which shows or hides a duplicate warning and enables or disables OK. Confirming asks the
 * bindings manager to rename the item. Parent nodes are addressed as Attribute.Name, and other
 * items by their Attribute path. Typed characters are limited to word characters, slash,
 * whitespace and hyphen.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using FleetViewClient.Services;

namespace FMSConfig.Config
{
	/// <summary>
	/// Interaction logic for RenameNode.xaml
	/// </summary>
	public partial class RenameNode : Window
	{
		public readonly BindingTreeViewModel OldItem;
		private readonly ConfiguredBindingsManager BindingsManager;
		/// <summary>
		/// OnRename reads this flag, and it is kept in step with the OK button by the TextChanged
		/// handler.
		/// </summary>
		private bool IsValidName;

		public RenameNode(BindingTreeViewModel oldItem)
		{
			InitializeComponent();
			OldItem = oldItem;
			NewNodeNameTextBox.Text = oldItem.Name;
			BindingsManager = (ConfiguredBindingsManager) Container.Services.GetService(typeof(ConfiguredBindingsManager));
			IsValidName = true;
		}

		private void NewNodeNameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				OnRename();
			}
		}

		private void OK_Button_Click(object sender, RoutedEventArgs e)
		{
			OnRename();
		}

		private void OnRename()
		{
			if (IsValidName)
			{
				string tagName = NewNodeNameTextBox.Text.Trim();
				if (OldItem.IsParentNode())
				{
					// Parent nodes are keyed by Attribute and Name joined with a dot, while leaf
					// items are keyed by their Attribute alone.
					BindingsManager.RenameBinding(OldItem.Attribute + "." + OldItem.Name, tagName,true);
				}
				else
				{
					BindingsManager.RenameBinding(OldItem.Attribute, tagName,false);
				}
				
				
				DialogResult = true;
			}
		}

		private void OnChangeComponentType()
		{
			if (IsValidName)
			{
				string tagName = NewNodeNameTextBox.Text.Trim();
				if (OldItem.IsParentNode())
				{
					BindingsManager.RenameType(OldItem.Attribute + "." + OldItem.Name, tagName);
				}

				DialogResult = true;
			}
		}

		private void NewNodeNameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Text equal to the original name always counts as valid, so keeping the old name is
			// never flagged as a duplicate. The comparison uses the untrimmed text.
			if (NewNodeNameTextBox.Text != OldItem.Name)
			{
				string tagName = NewNodeNameTextBox.Text.Trim();
				if (OldItem.IsParentNode())
				{
					// For a parent, the candidate path is the Attribute followed by the new name.
					// For example, "Engine" and "Pump2" give "Engine.Pump2".
					string path = OldItem.Attribute + "." + tagName;
					IsValidName = !BindingsManager.IsExistBindingNamespace(tagName, path, OldItem.Name);
				}
				else
				{
					// Only the last path segment is replaced. For example, Attribute "A.B.C" with
					// new text "D" is checked as "A.B.D".
					string[] segments = OldItem.Attribute.Split('.');
					segments[segments.Length - 1] = tagName;
					IsValidName =
						 !BindingsManager.IsExistBindingName(string.Join(".", segments), tagName, OldItem.Name);
				}

				IsDuplicateNameTbl.Visibility = IsValidName ? Visibility.Collapsed : Visibility.Visible;
				OKBtn.IsEnabled = IsValidName;
			}
			else
			{
				IsValidName = true;
				IsDuplicateNameTbl.Visibility = Visibility.Collapsed;
				OKBtn.IsEnabled = true;
			}
		}

		private void NewNodeNameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			Regex regex = new Regex("^[\\w/\\s-]+$");
			if (!regex.IsMatch(e.Text))
			{
				e.Handled = true;
			}
		}
	}
}
