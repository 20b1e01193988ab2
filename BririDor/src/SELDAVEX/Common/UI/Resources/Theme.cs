using System.Windows;
using System.Windows.Media;

namespace SELDAVEX.Common.UI.Resources
{
    /// <summary>
    /// Shared sizes of the common controls.
    /// </summary>
    public static class Measures
    {
        public static readonly CornerRadius BlueContainerHeaderCornerRadius = new CornerRadius(4, 4, 0, 0);
    }

    public static class FontFamilies
    {
        public static readonly FontFamily Normal = new FontFamily("Segoe UI");
        public static readonly FontFamily Bold = new FontFamily("Segoe UI Semibold");
    }

    public static class FontSizes
    {
        public static readonly double Normal = 12d;
        public static readonly double Caption = 14d;
    }

    public static class SeldavexColors
    {
        public static readonly Color Gray = Color.FromRgb(0xA0, 0xA0, 0xA0);
        public static readonly Color SkyBlue = Color.FromRgb(0x1E, 0x90, 0xE0);
        public static readonly Color White = Colors.White;
    }
}
