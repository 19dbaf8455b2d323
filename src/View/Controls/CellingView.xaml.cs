/*
 * Code-behind for the ceiling selection control: it opens fixed help and document pages, scrolls
 * its scroll viewer on the mouse wheel, and toggles the details area of the selected grid row when
 * the left button is released.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lannevel.View.Controls
{
    /// <summary>
    /// Логика взаимодействия для CellingView.xaml
    /// </summary>
    public partial class CellingView : UserControl
    {
        public CellingView()
        {
            InitializeComponent();
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://tools-studio.example/ru/tools/product-config/");
        }

        /// <summary>
        /// Same wheel handling as the walls list: new offset is the current offset minus Delta, and
        /// the event is marked handled.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void Hyperlink_OnRequestNavigate(object sender, RoutedEventArgs routedEventArgs)
        {
            Process.Start("http://www.thermal-products.example/sertifikaty");
        }

        private void Hyperlink_OnRequestNavigate1(object sender, RoutedEventArgs routedEventArgs)
        {
            Process.Start("https://www.drywall-maker.example/documents/tekhnicheskie-dokumenty/index.php");
        }

        /// <summary>
        /// UpdateLayout makes the grid generate row containers first, because ContainerFromItem
        /// returns null for an item without a generated row. A null row, as when nothing is
        /// selected, is ignored; otherwise each release flips the details between collapsed and
        /// visible.
        /// </summary>
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowsDataGrid.UpdateLayout();
            var row = (DataGridRow)WindowsDataGrid.ItemContainerGenerator.ContainerFromItem(WindowsDataGrid.SelectedItem);
            if (row != null)
                row.DetailsVisibility = row.DetailsVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
