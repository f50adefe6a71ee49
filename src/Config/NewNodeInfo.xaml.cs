/*
 * Modal prompt for a node name. Pressing Enter and clicking OK both run one validation, which
 * keeps the window open on blank input and otherwise sets DialogResult to true. Callers then read
 * the typed text through GetNamespace.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace FMSConfig.Config
{
    public partial class NewNodeInfo : Window
    {
        public NewNodeInfo()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            this.NamespaceTextBox.Focus();
        }

        /// <summary>
        /// Returns the text untrimmed, although validation trims it.
        /// </summary>
        public string GetNamespace()
        {
            return NamespaceTextBox.Text;
        }

        private void NewNodeInfoForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Save();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void Save()
        {
            if (NamespaceTextBox.Text.Trim().Length == 0)
            {
                MessageBox.Show("Node name cannot be blank!");
            }
            else
                DialogResult = true;
        }

    }
}
