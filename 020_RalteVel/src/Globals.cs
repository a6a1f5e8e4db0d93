/*
 * Holds shared constants: the column positions of a five-column grid, where a checkbox, GUID, name
 * and two org values sit, plus remote icon and image locations and a window size taken from the
 * primary screen.
 */
namespace RalteVel
{
    static class Globals
    {
        public const int COLUMN_CHECK_INDEX     = 0;
        public const int COLUMN_GUID_INDEX      = 1;
        public const int COLUMN_NAME_INDEX      = 2;
        public const int COLUMN_ORG1_INDEX      = 3;
        public const int COLUMN_ORG2_INDEX      = 4;
        /// <summary>
        /// Stays one past the highest index above, so a new column needs both a new index and a
        /// larger count.
        /// </summary>
        public const int NUM_COLUMNS            = 5;

        public static string HOME_DIRECTORY_PATH = "http://www.mapsite.example/gpslocator/";
        public static string GPS_WINDOW_ICON_PATH = "http://www.mapsite.example/gpslocator/GpsIcon16.ico";
        public static string LOADING_GIF_PATH = "http://www.mapsite.example/gpslocator/LoadScreen.gif";
        public static string LOADING_BACKCOLOR_HEX = "34447f";
        /// <summary>
        /// Set once when the static fields initialise: 75% of the screen, truncated by the cast, so
        /// 1920 by 1080 gives 1440 by 810.
        /// </summary>
        public static int   WINDOW_WIDTH        = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 0.75);
        public static int   WINDOW_HEIGHT       = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * 0.75);
    }
}
