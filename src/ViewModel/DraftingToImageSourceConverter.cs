/*
 * Turns a DraftingViewInfo into a preview image for WPF bindings by looking for a file under
 * res/images beside the running assembly; it works one way only, as ConvertBack throws.
 */
using Db.Entity;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Lannevel.ViewModel
{
    public class DraftingToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DraftingViewInfo draftingViewInfo && targetType == typeof(System.Windows.Media.ImageSource))
            {
                // Dots become dashes before matching, e.g. FullName A.1 looks for a file starting
                // with A-1, which A-12.png also satisfies; the first file enumerated wins.
                var imageName = draftingViewInfo.FullName.Replace(".", "-");
                var path = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "res", "images");
                var filePath = Directory.EnumerateFiles(path)
                    .FirstOrDefault(x => Path.GetFileName(x).StartsWith(imageName));
                if (filePath != null)
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
                    image.EndInit();
                    return image;
                }
            }

            // Null for any other value or target type, or when no file matches.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
