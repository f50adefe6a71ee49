// Stand-in for Syncfusion's WPF controls: plain WPF controls with only the members that
// FMSConfig uses, mapped to Syncfusion's XML namespace.
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Tools.Controls
{
    public enum SizeMode
    {
        Normal
    }

    /// <summary>
    /// A button that shows its Label.
    /// </summary>
    public class ButtonAdv : Button
    {
        public string Label
        {
            get { return Content as string; }
            set { Content = value; }
        }

        public SizeMode SizeMode { get; set; }
    }

    public class ComboBoxAdv : ComboBox
    {
    }

    /// <summary>
    /// A tree whose SelectedItems holds the selected data items: a Ctrl+click adds the item, a
    /// plain click makes it the only one.
    /// </summary>
    public class TreeViewAdv : TreeView
    {
        public bool AllowMultiSelect { get; set; }

        public TreeObjectCollection SelectedItems { get; } = new TreeObjectCollection();

        protected override void OnSelectedItemChanged(System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (!AllowMultiSelect || (Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                SelectedItems.Clear();
            }
            if (e.NewValue != null && !SelectedItems.Contains(e.NewValue))
            {
                SelectedItems.Add(e.NewValue);
            }
            base.OnSelectedItemChanged(e);
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }
    }

    public class TreeObjectCollection : System.Collections.ObjectModel.ObservableCollection<object>
    {
    }

    /// <summary>
    /// The item container at every level of a TreeViewAdv. A right-click selects the item, so a
    /// context menu acts on it.
    /// </summary>
    public class TreeViewItemAdv : TreeViewItem
    {
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            IsSelected = true;
            Focus();
            e.Handled = true;
            base.OnMouseRightButtonDown(e);
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }
    }
}

namespace Syncfusion.Licensing
{
    /// <summary>
    /// Stands in for the licence registration: it validates no key and grants nothing.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
