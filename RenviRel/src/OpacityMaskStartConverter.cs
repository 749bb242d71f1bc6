/*
 * Computes a gradient offset from bound doubles: how far x (values[1]) lies from the right end
 * (values[2]), as a fraction of the span back to the left start (values[3]).
 */
using System;
using System.Windows.Data;

namespace RenviRel
{
    public class OpacityMaskStartConverter : IMultiValueConverter
    {
        private int _totalNumEllipses;
        public OpacityMaskStartConverter(int totalNumEllipses)
        {
            _totalNumEllipses = totalNumEllipses;
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double x = (double)values[1];
            double leftStart = (double)values[3];
            double rightEnd = (double)values[2];
            double range = rightEnd - leftStart;
            double rightRange = rightEnd - x;

            // For example, left 0, right 200 and x 50 give 150 / 200 = 0.75, while x at the right
            // end gives 0, which is replaced by 0.001.
            double ans = rightRange / range;
            if (ans == 0)
            {
                ans = 0.001;
            }
            return ans;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
