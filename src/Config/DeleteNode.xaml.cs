/*
 * Asks whether to delete a tree item locally, online or not at all. It stores the choice in
 * selectedDeleteMode and closes with a true result for all three buttons, so callers must check
 * the mode rather than the dialog result.
 */
using System.Windows;
using FMSLib.Models;

namespace FMSConfig.Config
{
	/// <summary>
	/// Interaction logic for DeleteNode.xaml
	/// </summary>
	public partial class DeleteNode : Window
	{
		public readonly BindingTreeViewModel OldItem;
		/// <summary>
		/// This stays NONE if the window is closed without pressing any button.
		/// </summary>
		public DeleteMode selectedDeleteMode = DeleteMode.NONE;

		public DeleteNode(BindingTreeViewModel oldItem)
		{
			InitializeComponent();
			OldItem = oldItem;
			tagName.Text = OldItem.Name;
		}

		private void Delete_Local_Button_Click(object sender, RoutedEventArgs e)
		{
			OnDeleteLocal();
		}

		private void Delete_Online_Button_Click(object sender, RoutedEventArgs e)
		{
			OnDeleteOnline();
		}

		private void OnDeleteOnline()
		{
			selectedDeleteMode = DeleteMode.ONLINE;
			DialogResult = true;
		}

		private void OnDeleteLocal()
		{
			selectedDeleteMode = DeleteMode.LOCAL;
			DialogResult = true;
		}

		private void Cancel_Button_Click(object sender, RoutedEventArgs e)
		{
			selectedDeleteMode = DeleteMode.NONE;
			DialogResult = true;
		}
	
	}
}
