/*
 * Four shared chart brushes that any code can reassign: White for selected, Gray for inactive,
 * DarkRed for non-tripping and Lime as the default.
 */
using System.Windows.Media;

namespace MCE.Models
{
    public static class ColorsSchema
    {
        public static Brush ChartSelectedColor = Brushes.White;
        public static Brush ChartInActiveColor = Brushes.Gray;
        public static Brush ChartNonTrippingColor = Brushes.DarkRed;
        public static Brush ChartDefaultColor = Brushes.Lime;
    }
}
