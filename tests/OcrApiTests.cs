/*
 * Runs IxdeLixOfflineOcrApi in process. One test reads a file's words and checks where their box
 * lies, both plain and with a white edge. Others cover a file that is not an image, the thread
 * count given to each model, the bounds on MaxSize, and a model type with no model files, which
 * must throw and be written to the log. The last test drives the instance API
 * IxdeLixOfflineOcrApi2.
 */
using Sdcb.PaddleOCR.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace LanlaZa.Tests
{
    public class OcrApiTests
    {
        [Fact]
        public async Task OcrOfAFileReadsTheWordsWithCornersAroundThem()
        {
            Assert.True(await IxdeLixOfflineOcrApi.InitializationAnsyc());
            var path = TestImages.Write();

            var response = IxdeLixOfflineOcrApi.OCR(path);

            Assert.Equal(200, response.state);
            Assert.Equal("OK", response.msg);
            var line = Assert.Single(response.result);
            Assert.Equal(TestImages.Words, line.text);
            Assert.InRange(line.score, 0.5f, 1f);
            var size = TestImages.WordsSize;
            // PutText places the text's baseline at Origin, so the text's top is at Origin.Y minus
            // its height; the box must reach at least that far up and left.
            Assert.True(line.x1 <= TestImages.Origin.X && line.y1 <= TestImages.Origin.Y - size.Height, $"top left {line.x1},{line.y1}");
            Assert.True(line.x3 >= TestImages.Origin.X + size.Width && line.y3 >= TestImages.Origin.Y, $"bottom right {line.x3},{line.y3}");
            // This means x1 equals x4, y1 equals y2, x2 equals x3 and y3 equals y4: an upright box
            // whose corners go from top left, clockwise.
            Assert.Equal((line.x1, line.y2, line.x3, line.y4), (line.x4, line.y1, line.x2, line.y3));

            // The test image is 700×200, and a tenth of its shorter side is 20, so the 30-pixel
            // minimum applies; every corner should move by about 30, within 3 pixels.
            var framed = Assert.Single((await IxdeLixOfflineOcrApi.OcrAsync(path, true)).result);
            const int border = 30; // MatUtils.AddWhiteEdge: at least 30 pixels
            Assert.Equal(TestImages.Words, framed.text);
            Assert.InRange(framed.x1 - line.x1, border - 3, border + 3);
            Assert.InRange(framed.y1 - line.y1, border - 3, border + 3);
            Assert.InRange(framed.x3 - line.x3, border - 3, border + 3);
            Assert.InRange(framed.y3 - line.y3, border - 3, border + 3);
        }

        [Fact]
        public void FileThatOpenCvCannotReadIsEmptyImage()
        {
            TestImages.EnsureEngine();
            // The name ends in .png but the file holds text, so the image read fails rather than
            // the path lookup.
            var path = Path.Combine(Path.GetTempPath(), $"lanlaza-{Guid.NewGuid():N}.png");
            File.WriteAllText(path, "not an image");

            var response = IxdeLixOfflineOcrApi.OCR(path);

            Assert.Equal(-1, response.state);
            // An unreadable file gets the "empty" message, not the "abnormal data" message given
            // to strings that are neither a path nor base64.
            Assert.Equal("图片数据为空！请检查图片数据", response.msg);
        }

        [Fact]
        public void InitializationLoadsTheEngineWithTheThreadCountAsked()
        {
            Assert.True(IxdeLixOfflineOcrApi.Initialization(cpuMathThreadCount: 1));
            var oneThread = Process.GetCurrentProcess().Threads.Count;

            // Going from 1 to 8 threads for each of three models adds about 3 × 7 = 21 threads,
            // which the range 15–30 allows for.
            Assert.True(IxdeLixOfflineOcrApi.Initialization(cpuMathThreadCount: 8));

            // each of the three models runs on its own pool of threads
            Assert.InRange(Process.GetCurrentProcess().Threads.Count - oneThread, 15, 30);
            // Loading again with defaults leaves the engine as the other tests expect it.
            Assert.True(IxdeLixOfflineOcrApi.Initialization());
        }

        [Fact]
        public void MaxSizeReadsBackAndRejectsZero()
        {
            TestImages.EnsureEngine();

            IxdeLixOfflineOcrApi.MaxSize = 1200;

            Assert.Equal(1200, IxdeLixOfflineOcrApi.MaxSize);
            // Zero is rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => IxdeLixOfflineOcrApi.MaxSize = 0);
            // The test ends with 2500, the same size the instance API test passes.
            IxdeLixOfflineOcrApi.MaxSize = 2500;
        }

        [Fact]
        public void ModelTypeWithoutModelsThrowsAndIsLogged()
        {
            // Removing the folder first means any log file read afterwards was written by this
            // failed load.
            var logs = Path.Combine(AppContext.BaseDirectory, "logs");
            if (Directory.Exists(logs))
            {
                Directory.Delete(logs, true);
            }

            // ThrowsAny also accepts types derived from ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => IxdeLixOfflineOcrApi.Initialization(ModelTypeEnum.EngLishModelV3));

            Assert.False(IxdeLixOfflineOcrApi.Initializationed);
            // The log file is named by today's date, as in the LogManager stub.
            Assert.Contains("ArgumentException", File.ReadAllText(Path.Combine(logs, $"{DateTime.Now:yyyy-MM-dd}.log")));
        }

        [Fact]
        public async Task InProcessApiReadsBase64()
        {
            var api = new IxdeLixOfflineOcrApi2();
            Assert.Equal(true, await api.InitializationAnsyc(2500));

            var response = api.OCR(TestImages.Base64(TestImages.Write()));

            Assert.Equal(200, response.state);
            // The message carries the elapsed time, such as "OK:UseTime:12.5ms".
            Assert.Matches(@"^OK:UseTime:[\d.]+ms$", response.msg);
            Assert.Equal(TestImages.Words, Assert.Single(response.result).text);
            Assert.Equal("图片数据异常！", api.OCR("%%%").msg);
            // GetTempFileName creates an empty file, which is then filled with text that is not an
            // image.
            var notAnImage = Path.GetTempFileName();
            File.WriteAllText(notAnImage, "not an image");
            Assert.Equal("图片数据为空！请检查图片数据", api.OCR(notAnImage).msg);
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, await api.TestFunction1("x"));
            Assert.Equal("TestFunction2 Ok:x", api.TestFunction2("x"));
            Assert.Equal("TestFunction3 Ok:default str", api.TestFunction3());
        }
    }
}
