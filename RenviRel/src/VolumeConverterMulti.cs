/*
 * Places a point on a circular arc according to a volume. Convert reads the volume, centre, radius
 * and start and end angles from the bindings and clamps the volume to 0..1. It then interpolates
 * an angle between the two ends and turns that angle into a screen point around the centre.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RenviRel
{
    [ValueConversion(typeof(float), typeof(Point))]
    public class VolumeConverterMulti : IMultiValueConverter
    {
        public VolumeConverterMulti() { }

        private Point ConvVolumeToPoint(float vol, Point startPoint,
                                        double radius, double thetaLeft, double thetaRight)
        {
            // Convert Volume -> Theta
            double theta = ConvVolumeToTheta(vol, thetaLeft, thetaRight);

            // Convert Theta -> Point
            Point point = ConvThetaToPoint(theta, startPoint, radius);

            return point;
        }
        /// <summary>
        /// Linear interpolation: vol 0 gives thetaLeft and vol 1 gives thetaRight. With 180 and 0,
        /// vol 0.25 gives 180 - 180 * 0.25 = 135.
        /// </summary>
        private double ConvVolumeToTheta(float vol, double thetaLeft, double thetaRight)
        {
            // Theta is from 0 to 360
            double diffTheta = thetaLeft - thetaRight;
            double addVolume = diffTheta * vol;
            return thetaLeft - addVolume;
        }
        private Point ConvThetaToPoint(double theta, Point startPoint, double radius)
        {
            // An angle outside 0..360 throws, and the exception propagates out of Convert.
            if (theta < 0) throw new ArgumentOutOfRangeException();
            if (theta > 360) throw new ArgumentOutOfRangeException();

            // Convert to radians
            theta *= (Math.PI / 180);

            double x = radius * Math.Cos(theta);
            double y = radius * Math.Sin(theta);

            // Translate (x,y) to (0,0)
            x += startPoint.X;
            // Screen y grows downward, so the sine is subtracted: centre (100, 100), radius 50 and
            // 90 degrees give about (100, 50), straight up.
            y = startPoint.Y - y;

            return new Point(x, y);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return new Point(0.0, 0.0);

            if (values[0] == null)
                return new Point(0.0, 0.0);

            // UnsetValue arrives before a binding resolves. The origin stands in until all of
            // them have.
            if (Array.IndexOf(values, DependencyProperty.UnsetValue) >= 0)
                return new Point(0.0, 0.0);


            // Unboxing requires a boxed float exactly, so a bound double throws here.
            float vol = (float)values[0];
            Point startPoint = (Point)values[1];
            double radius = (double)values[2];
            double thetaStart = (double)values[3];
            double thetaEnd = (double)values[4];
            // Clamping keeps the angle between the two ends; for example, 1.3 becomes 1 and maps
            // to thetaEnd.
            if (vol > 1)
                vol = 1;
            else if (vol < 0)
                vol = 0;

            return this.ConvVolumeToPoint(vol, startPoint, radius,
                                          thetaStart, thetaEnd);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
