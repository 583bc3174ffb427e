/*
 * Converts between millimetres, printer dots and 96-dpi screen pixels for label layout. Each
 * method is a standalone calculation, and the per-row character count builds on the
 * millimetre-to-dot conversion.
 */
namespace DALLALIN.RENRIRA.Android.Business.PrintEngine.Printer
{
    /// <summary>
    /// 毫米、打印点、屏幕像素换算（标签打印与设计器）
    /// </summary>
    public static class DpiUtils
    {
        /// <summary>
        /// 1英寸 = 25.4毫米
        /// </summary>
        private const double MM_PER_INCH = 25.4;
        /// <summary>
        /// 屏幕（CSS）像素密度
        /// </summary>
        private const double SCREEN_DPI = 96;
        /// <summary>
        /// 标签字体（TSS24）单字节字符宽度（点）
        /// </summary>
        private const int CHAR_DOTS = 12;

        /// <summary>
        /// 毫米转打印点
        /// </summary>
        public static int MillimetersToDots(int dpi, double mm)
        {
            // For example, 40 mm at 203 dpi gives 40 × 203 / 25.4 = 319.69, which rounds to 320
            // dots.
            return (int)Math.Round(mm * dpi / MM_PER_INCH);
        }

        /// <summary>
        /// 指定宽度（毫米）一行可打印的单字节字符数
        /// </summary>
        public static int GetStrNumOneRow(int dpi, double widthMm)
        {
            // Integer division drops the remainder, so 320 dots / 12 gives 26 characters.
            return MillimetersToDots(dpi, widthMm) / CHAR_DOTS;
        }

        /// <summary>
        /// 毫米转屏幕像素
        /// </summary>
        public static double MillimetersToPixelsWidth(double mm)
        {
            // For example, 40 mm gives 40 × 96 / 25.4 = 151.1811, which rounds to 151.18 pixels.
            return Math.Round(mm * SCREEN_DPI / MM_PER_INCH, 2);
        }

        /// <summary>
        /// 打印点转屏幕像素
        /// </summary>
        public static double DotsToPixels(double dots, int dpi)
        {
            // A zero or negative dpi returns the dots unchanged instead of dividing by it.
            // Otherwise 320 dots at 203 dpi give 151.33 pixels.
            return dpi <= 0 ? dots : Math.Round(dots * SCREEN_DPI / dpi, 2);
        }
    }
}
