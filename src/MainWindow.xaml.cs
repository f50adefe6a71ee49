/*
 * Main window whose closing asks a Yes/No question: No sets Cancel to stop the close, and Yes lets
 * it continue.
 */
using FMSConfig.Services;
using System.Windows;

namespace FMSConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Shown on every close attempt, including closes started from code.
            var messageBoxResult = MessageBox.Show("Discard unsaved data and close?", "Close", MessageBoxButton.YesNo);

            if (messageBoxResult == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
