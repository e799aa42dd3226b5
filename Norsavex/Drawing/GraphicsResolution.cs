using System;
using System.Drawing;

namespace Norsavex.Drawing
{
    /// <summary>
    /// A device resolution in dots per inch. Screen is read once from the screen device;
    /// DefaultResolution is the 96 dpi that fixed pixel sizes are designed for.
    /// </summary>
    public sealed class GraphicsResolution
    {
        private const float DefaultDpi = 96f;

        private static readonly Lazy<GraphicsResolution> screen = new Lazy<GraphicsResolution>(ReadScreen);

        public static readonly GraphicsResolution DefaultResolution = new GraphicsResolution(DefaultDpi, DefaultDpi);

        private GraphicsResolution(float dpiX, float dpiY)
        {
            DpiX = dpiX;
            DpiY = dpiY;
        }

        public static GraphicsResolution Screen
        {
            get { return screen.Value; }
        }

        public float DpiX { get; }

        public float DpiY { get; }

        /// <summary>
        /// Scales a size designed at designResolution to resolution: 16x16 at 96 dpi is 24x24 at
        /// 144 dpi.
        /// </summary>
        public static Size Convert(Size size, GraphicsResolution resolution, GraphicsResolution designResolution)
        {
            return new Size(
                (int)Math.Round(size.Width * resolution.DpiX / designResolution.DpiX),
                (int)Math.Round(size.Height * resolution.DpiY / designResolution.DpiY));
        }

        /// <summary>
        /// Converts a length between units on the screen: 9 pt is 12 px at 96 dpi.
        /// </summary>
        public static float Convert(float value, GraphicsUnit from, GraphicsUnit to)
        {
            if (from == to)
            {
                return value;
            }
            float dpi = Screen.DpiY;
            return value * UnitsPerInch(to, dpi) / UnitsPerInch(from, dpi);
        }

        /// <summary>
        /// Scales a pixel length designed at 96 dpi to the screen.
        /// </summary>
        public static int DPITranslatePixel(int value)
        {
            return (int)Math.Round(value * Screen.DpiX / DefaultDpi);
        }

        private static float UnitsPerInch(GraphicsUnit unit, float dpi)
        {
            switch (unit)
            {
                case GraphicsUnit.Point:
                    return 72f;
                case GraphicsUnit.Inch:
                    return 1f;
                case GraphicsUnit.Document:
                    return 300f;
                case GraphicsUnit.Millimeter:
                    return 25.4f;
                default:
                    // World, Display and Pixel are screen pixels.
                    return dpi;
            }
        }

        private static GraphicsResolution ReadScreen()
        {
            try
            {
                using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return new GraphicsResolution(graphics.DpiX, graphics.DpiY);
                }
            }
            catch (Exception)
            {
                // No screen device (e.g. a service session): assume the design resolution.
                return DefaultResolution;
            }
        }
    }
}
