/*
 * Binding converter that negates a boolean in both directions, so ConvertBack undoes Convert.
 */
using Xamarin.Forms;

using System;
using System.Globalization;

namespace RenleDex.Forms.Helpers
{
    internal class BoolInverter: IValueConverter

    {

        public object Convert(object value, Type targetType,

                              object parameter, CultureInfo culture)

        {

            // Unboxing throws when value is null or not a bool.
            return !((bool)value);

        }



        public object ConvertBack(object value, Type targetType,

                                  object parameter, CultureInfo culture)

        {

            return !((bool)value);

        }

    }

}
