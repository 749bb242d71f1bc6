/*
 * Computes the same fraction as OpacityMaskStartConverter, (right end - x) / (right end - left
 * start) from values[2], values[1] and values[3], then subtracts 0.001 so this offset sits just
 * below the start offset.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RenviRel
{
    public class OpacityMaskStopConverter : IMultiValueConverter
    {
        // Number of ellipses
        private int _totalNumEllipses;
        public OpacityMaskStopConverter(int totalNumEllipses)
        {
            _totalNumEllipses = totalNumEllipses;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double stopOffset = 0.001;
            double x = (double)values[1];
            double leftStart = (double)values[3];
            double rightEnd = (double)values[2];
            double range = rightEnd - leftStart;
            double rightRange = rightEnd - x;
            double ans = rightRange / range - stopOffset;

            // For example, left 0, right 200 and x 50 give 0.75 - 0.001 = 0.749, while x at the
            // right end gives -0.001, which is clamped to 0.
            if (ans < 0)
                return 0.0;
            return ans;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
