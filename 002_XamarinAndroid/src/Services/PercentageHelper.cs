/*
 * Three overloads turn a value out of a maximum into a whole percent using Math.Round's default
 * round-to-even: 1 of 8 gives 12.5, which becomes 12.
 */
namespace XamarinAndroid.Services
{
    public class PercentageHelper
    {
        public static double Percent(int value, int maximum)
        {
            return System.Math.Round(value * 100.0 / maximum, 0);
        }
        public static double Percent(double value, double maximum)
        {
            return System.Math.Round(value * 100.0 / maximum, 0);
        }
        public static double Percent(long value, long maximum)
        {
            return System.Math.Round(value * 100.0 / maximum, 0);
        }
    }
}
