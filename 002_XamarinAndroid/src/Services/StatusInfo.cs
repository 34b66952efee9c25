/*
 * Holds one progress snapshot of the installed-app scan, as text plus a numeric percentage.
 */
namespace XamarinAndroid.Services
{
   public class StatusInfo
    {
        public string CountText { get; set; }
        public string CurrentSize { get; set; }
        public string AppCounter { get; set; }
        public double Percentage { get; set; }
        public string PercentageText { get; set; }
    }
}
