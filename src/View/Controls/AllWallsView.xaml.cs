/*
 * User control that scrolls its scroll viewer itself on the mouse wheel.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Lannevel.View.Controls
{
    /// <summary>
    /// Логика взаимодействия для AllWallsView.xaml
    /// </summary>
    public partial class AllWallsView : UserControl
    {
        public AllWallsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subtracting Delta scrolls up on a forward turn: offset 300 with Delta 120 becomes 180.
        /// Marking the event handled keeps nested controls from taking the wheel.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scv = (ScrollViewer)sender;
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
