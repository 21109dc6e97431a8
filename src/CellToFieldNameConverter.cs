/*
 * Turns a bound Cell into its field's name, in the target-to-source direction only; Convert
 * throws, so only bindings that never read from the source can use it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal class CellToFieldNameConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Cell yields null.
            return (value as Cell)?.Field.Name;
        }
    }
}
