// Stand-in for CommunityToolkit.Maui (not served): its colour channel extensions.
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        /// <summary>
        /// Unlike the toolkit's, these skip the 0-to-1 range check.
        /// </summary>
        public static Color WithRed(this Color color, double red) => new Color((float)red, color.Green, color.Blue, color.Alpha);

        public static Color WithGreen(this Color color, double green) => new Color(color.Red, (float)green, color.Blue, color.Alpha);

        public static Color WithBlue(this Color color, double blue) => new Color(color.Red, color.Green, (float)blue, color.Alpha);
    }
}
