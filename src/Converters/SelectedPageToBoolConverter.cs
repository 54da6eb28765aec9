/*
 * Converters for WPF bindings: one maps a bound string to a checked state by comparing it with the
 * converter parameter, and two map a bool to Visible or Collapsed, one of them inverted.
 */
using System.Windows;
using System.Windows.Data;

namespace BT910.Converters
{
    public class SelectedPageToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a parameter that is not a string gives false.
            return value is string boundValue && boundValue.Equals(parameter as string); // 类型匹配且值相等返回true 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking yields Binding.DoNothing, so only the newly checked control writes its
            // parameter back and the source is never cleared.
            return (bool)value ? parameter as string : Binding.DoNothing;
        }
    }

    public class BoolToVisibilitiesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed, not Hidden, so false also frees the element's layout space; a null or
            // non-bool value throws on the cast.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden and Collapsed both map back to false.
            return value.Equals(Visibility.Visible);
        }
    }

    public class ReverseBoolToVisibilitiesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible maps back to false, any other value to true.
            return value.Equals(Visibility.Visible) == false;
        }
    }
}
