/*
 * Code-behind for an About dialog whose two hyperlink click handlers each open a fixed web address
 * through the shell with Process.Start.
 */
using System.Diagnostics;
using System.Windows;
using MahApps.Metro.Controls;

namespace Lannevel.View
{
    /// <summary>
    /// Логика взаимодействия для AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : MetroWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both handlers ignore their arguments, so the opened address is hard-coded here rather
        /// than read from the hyperlink.
        /// </summary>
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.thermal-products.example");
        }

        private void Hyperlink_OnClick1(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.tools-studio.example");
        }
    }
}
