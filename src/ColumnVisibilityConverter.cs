/*
 * Shows a column only when its name, passed as the converter parameter, appears in the bound
 * string array of visible column names; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    using System.Diagnostics.CodeAnalysis;

    internal class ColumnVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibleColumns = value as string[];
            var columnName = parameter as string;

            // For example, {"Sample","Path"} with parameter "Path" gives Visible; a null array, an
            // empty name or a case mismatch gives Collapsed, which frees the column's space.
            if (visibleColumns != null && !string.IsNullOrEmpty(columnName) && visibleColumns.Contains(columnName))
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        [ExcludeFromCodeCoverage]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
