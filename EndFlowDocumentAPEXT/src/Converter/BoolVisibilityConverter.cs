/*
 * Maps a bound bool onto WPF visibility for one-way bindings: true shows the element, false
 * collapses it so it takes no layout space; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace EndFlowDocumentAPEXT.Converter
{
    public class BoolVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object
           parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed bool, so a null or any other type throws here.
            if ((bool)value == true)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
