// Stand-in for OpenCvSharp4.Extensions (no registry here serves it): BitmapConverter.ToMat, the bridge
// between System.Drawing and OpenCV. See README.md.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// libOpenCvSharpExtern carries its own libpng and libjpeg: once it is loaded before libgdiplus,
        /// every later GDI+ decode or encode crashes the process. So GDI+ is loaded first, before any code
        /// of this assembly runs, behind the switch that System.Drawing.Common 6 needs on Linux.
        /// </summary>
        [ModuleInitializer]
        internal static void LoadGdiPlusFirst()
        {
            System.AppContext.SetSwitch("System.Drawing.EnableUnixSupport", true);
            new Bitmap(1, 1).Dispose();
        }

        /// <summary>
        /// The Bitmap's pixels as a BGR Mat
        /// </summary>
        public static Mat ToMat(Bitmap src)
        {
            var data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                using var view = Mat.FromPixelData(src.Height, src.Width, MatType.CV_8UC3, data.Scan0, data.Stride);
                return view.Clone();
            }
            finally
            {
                src.UnlockBits(data);
            }
        }
    }
}
