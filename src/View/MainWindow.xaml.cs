/*
 * Code-behind for the main window: buttons open the About and certificates windows as modal
 * dialogs and launch a fixed help page.
 */
using System.Diagnostics;
using System.Windows;
using MahApps.Metro.Controls;

namespace Lannevel.View
{
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var wind = new AboutWindow();
            // ShowDialog blocks this handler and keeps the main window unresponsive until the
            // About window closes.
            wind.ShowDialog();
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://tools-studio.example/ru/tools/product-config/");
        }

        private void Certs_Click(object sender, RoutedEventArgs e)
        {
            var wind = new CertsWindow();
            wind.ShowDialog();
        }
    }
}
