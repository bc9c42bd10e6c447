/*
 * Checks that IxdeLixOfflineOcrApi.OCR reads a file path and base64 PNG and JPEG data, and rejects
 * a string that is neither. Checks the size and contents of the frame MatUtils.AddWhiteEdge adds.
 * Checks that ShowImage scales its window and prints a message for a null Mat.
 */
using OpenCvSharp;
using System;
using System.IO;
using Xunit;

namespace LanlaZa.Tests
{
    public class MatUtilsTests
    {
        [Fact]
        public void Base64PngAndJpegAfterAFileAndNoImage()
        {
            TestImages.EnsureEngine();
            Assert.Equal(200, IxdeLixOfflineOcrApi.OCR(TestImages.Write()).state);

            foreach (var extension in new[] { ".png", ".jpg" })
            {
                var response = IxdeLixOfflineOcrApi.OCR(TestImages.Base64(TestImages.Write(extension)));
                Assert.Equal(TestImages.Words, Assert.Single(response.result).text);
            }
            // A string that is neither an existing path nor valid base64 gives state -1.
            var none = IxdeLixOfflineOcrApi.OCR("neither a file nor base64");
            Assert.Equal((-1, "图片数据异常！"), (none.state, none.msg));
        }

        [Fact]
        public void AddWhiteEdgeFramesTheImageInWhite()
        {
            using var src = new Mat(400, 600, MatType.CV_8UC3, new Scalar(10, 20, 30));

            using var dst = MatUtils.AddWhiteEdge(src);

            // For this image: the shorter side is 400, a tenth of it is 40, and 40 is above the 30
            // minimum.
            const int border = 40; // a tenth of the shorter side, at least 30
            Assert.Equal(new Size(600 + 2 * border, 400 + 2 * border), dst.Size());
            using var middle = new Mat(dst, new Rect(border, border, 600, 400));
            // A norm of 0 means the middle of dst matches src pixel for pixel.
            Assert.Equal(0, Cv2.Norm(middle, src));
            // The mask covers only the frame, so the mean is taken over the border pixels alone;
            // 255 in the three colour channels means every border pixel is white, and the fourth
            // channel is 0 because the Mat has three channels.
            using var mask = new Mat(dst.Size(), MatType.CV_8UC1, Scalar.White);
            mask[new Rect(border, border, 600, 400)].SetTo(Scalar.Black);
            Assert.Equal(new Scalar(255, 255, 255, 0), Cv2.Mean(dst, mask));
        }

        [Fact]
        public void ShowImageOpensAWindowAndReportsNull()
        {
            using var mat = new Mat(TestImages.Write());
            MatUtils.ShowImage("shown", mat);
            Cv2.WaitKey(200);
            // The aspect ratio is kept: 200 × 600 / 700 ≈ 171.4, which gives a height of 171.
            Assert.Equal(new Size(600, 171), Cv2.GetWindowImageRect("shown").Size); // 700x200 shown 600 wide
            Cv2.DestroyAllWindows();

            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured so the message can be compared, and the old writer is put
            // back before the assertion.
            Console.SetOut(output);
            MatUtils.ShowImage("none", null);
            Console.SetOut(console);
            Assert.Equal("mat is null", output.ToString().Trim());
        }
    }
}
