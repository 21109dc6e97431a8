/*
 * Substitutes the view model's user label text for a bound value when the field name names one of
 * the five UserLabel properties; any other name gets the bound value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ThermoFisher.Xcalibur.Sequence.ViewModels;

namespace ThermoFisher.Xcalibur.Sequence.EditorControl
{
    using System.Diagnostics.CodeAnalysis;

    class SequenceLabelsConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects at least three values, in the order current text, field name and view model;
            // a non-string in either of the first two makes its cast throw.
            var currentValue = (string)values[0];
            var fieldName = (string)values[1];
            var sevm = values[2] as SequenceEditorViewModel;

            if (sevm != null)
            {
                // nameof yields the constants "UserLabel1" to "UserLabel5", so a field name of
                // "UserLabel3" returns sevm.UserLabel3.
                switch (fieldName)
                {
                    case nameof(sevm.UserLabel1):
                        return sevm.UserLabel1;
                    case nameof(sevm.UserLabel2):
                        return sevm.UserLabel2;
                    case nameof(sevm.UserLabel3):
                        return sevm.UserLabel3;
                    case nameof(sevm.UserLabel4):
                        return sevm.UserLabel4;
                    case nameof(sevm.UserLabel5):
                        return sevm.UserLabel5;
                }
            }

            return currentValue;
        }

        [ExcludeFromCodeCoverage]
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
