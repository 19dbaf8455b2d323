/*
 * Stand-in for MahApps.Metro, which NuGet does not serve here: MetroWindow is a plain WPF Window.
 */
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
