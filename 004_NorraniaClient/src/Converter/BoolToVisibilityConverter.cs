using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace NorraniaClient.Converter
{
    /// <summary>
    /// Provides a conversion logic between a boolean to a visibility value.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a boolean into a visibility value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns a converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-bool value, null included, gives UnsetValue, so the binding uses its
            // fallback or the target's default.
            if (!(value is bool))
            {
                return DependencyProperty.UnsetValue;
            }

            // False maps to Hidden, not Collapsed, so the element keeps its layout space.
            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Converts a visibility value back to a boolean.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Return a boolean value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is Visibility))
                return DependencyProperty.UnsetValue;

            // Hidden and Collapsed both convert back to false.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
