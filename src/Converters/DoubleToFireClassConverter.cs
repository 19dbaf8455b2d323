/*
 * Lets WPF bindings show a double through the ToFireClass extension; any value that is not a
 * double passes through unchanged.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lannevel.Model;

namespace Lannevel.Converters
{
    public class DoubleToFireClassConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value is double v ? v.ToFireClass() : value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue means edits in the view are never written back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
