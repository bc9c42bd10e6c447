using OpenCvSharp;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The OCR APIs and the server are static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanlaZa.Tests
{
    internal static class TestImages
    {
        public const string Words = "HELLO WORLD 123";

        public static readonly Point Origin = new Point(20, 120);

        static TestImages()
        {
            // The program loads GDI+ before OpenCV (see stubs/OpenCvSharp.Extensions); so must the tests
            RuntimeHelpers.RunModuleConstructor(typeof(App).Module.ModuleHandle);
        }

        /// <summary>
        /// A white image 700 wide with each line (else Words) drawn in black, 200 pixels a line, written to a new file
        /// </summary>
        public static string Write(string extension = ".png", params string[] lines)
        {
            lines = lines.Length > 0 ? lines : new[] { Words };
            using var mat = new Mat(200 * lines.Length, 700, MatType.CV_8UC3, Scalar.White);
            for (int i = 0; i < lines.Length; i++)
            {
                Cv2.PutText(mat, lines[i], Origin + new Point(0, 200 * i), HersheyFonts.HersheySimplex, 1.5, Scalar.Black, 3);
            }
            var path = Path.Combine(Path.GetTempPath(), $"lanlaza-{Guid.NewGuid():N}{extension}");
            Cv2.ImWrite(path, mat);
            return path;
        }

        public static Size WordsSize => Cv2.GetTextSize(Words, HersheyFonts.HersheySimplex, 1.5, 3, out _);

        public static string Base64(string path)
        {
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        public static void EnsureEngine()
        {
            if (!IxdeLixOfflineOcrApi.Initializationed)
            {
                Assert.True(IxdeLixOfflineOcrApi.Initialization());
            }
        }
    }
}
