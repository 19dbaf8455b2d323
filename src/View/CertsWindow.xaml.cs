/*
 * Code-behind for a certificates dialog whose hyperlinks open the address each link carries.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using MahApps.Metro.Controls;

namespace Lannevel.View
{
    /// <summary>
    /// Логика взаимодействия для CertsWindow.xaml
    /// </summary>
    public partial class CertsWindow : MetroWindow
    {
        public CertsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handing the event's absolute URI to the shell lets each link's own NavigateUri decide
        /// the target.
        /// </summary>
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }
    }
}
