// Stand-in for Sdcb.PaddleOCR and Sdcb.PaddleInference (no registry here serves them), handing the OCR
// on to RapidOcrNet, which runs PaddleOCR's models in ONNX: only what IxdeLixOfflineOcrApi calls.
// See README.md.
using OpenCvSharp;
using RapidOcrNet;
using Sdcb.PaddleInference;
using Sdcb.PaddleOCR.Models;
using Sdcb.PaddleOCR.Models.Local;
using SkiaSharp;
using System;
using System.IO;
using System.Linq;

namespace Sdcb.PaddleInference
{
    public class PaddleConfig
    {
        public static PaddleConfig Defaults { get; } = new PaddleConfig();

        public bool EnableGLog { get; set; }

        public bool UseMkldnn { get; set; }

        /// <summary>
        /// The engine's thread count, 0 for its own choice
        /// </summary>
        public int CpuMathThreadCount { get; set; }

        public bool UseGpu { get; set; }
    }
}

namespace Sdcb.PaddleOCR.Models
{
    public enum ModelVersion
    {
        V3
    }

    public class DetectionModel
    {
        public string Directory { get; private set; }

        public static DetectionModel FromDirectory(string directory)
        {
            return new DetectionModel { Directory = directory };
        }
    }

    public class ClassificationModel
    {
        public string Directory { get; private set; }

        public static ClassificationModel FromDirectory(string directory)
        {
            return new ClassificationModel { Directory = directory };
        }
    }

    public class RecognizationModel
    {
        public string Directory { get; private set; }

        public string KeysPath { get; private set; }

        public static RecognizationModel FromDirectory(string directory, string keysPath, ModelVersion version)
        {
            return new RecognizationModel { Directory = directory, KeysPath = keysPath };
        }
    }

    public class FullOcrModel
    {
        public FullOcrModel(DetectionModel detectionModel, ClassificationModel classificationModel, RecognizationModel recognizationModel)
        {
            DetectionModel = detectionModel;
            ClassificationModel = classificationModel;
            RecognizationModel = recognizationModel;
        }

        public DetectionModel DetectionModel { get; }

        public ClassificationModel ClassificationModel { get; }

        public RecognizationModel RecognizationModel { get; }
    }
}

namespace Sdcb.PaddleOCR.Models.Local
{
    /// <summary>
    /// Finds a model's files on this machine; the paths may come with '\' separators
    /// </summary>
    public static class LocalModelFiles
    {
        public static string FilePath(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            return File.Exists(path) ? path : throw new FileNotFoundException($"No model file at '{path}'");
        }

        public static string ModelInDirectory(string directory)
        {
            return Directory.GetFiles(directory.Replace('\\', Path.DirectorySeparatorChar), "*.onnx").Single();
        }
    }
}

namespace Sdcb.PaddleOCR
{
    public class PaddleOcrDetector
    {
        /// <summary>
        /// The longest side of the image that detection sees
        /// </summary>
        public int MaxSize { get; set; } = RapidOcrOptions.Default.ImgResize;
    }

    public class PaddleOcrResultRegion
    {
        public RotatedRect Rect { get; set; }

        public string Text { get; set; }

        public float Score { get; set; }
    }

    public class PaddleOcrResult
    {
        public PaddleOcrResultRegion[] Regions { get; set; }
    }

    public class PaddleOcrAll : IDisposable
    {
        private readonly RapidOcr engine = new RapidOcr();

        /// <summary>
        /// Loads the models with PaddleConfig.Defaults as they are now
        /// </summary>
        public PaddleOcrAll(FullOcrModel model)
        {
            engine.InitModels(
                LocalModelFiles.ModelInDirectory(model.DetectionModel.Directory),
                LocalModelFiles.ModelInDirectory(model.ClassificationModel.Directory),
                LocalModelFiles.ModelInDirectory(model.RecognizationModel.Directory),
                LocalModelFiles.FilePath(model.RecognizationModel.KeysPath),
                PaddleConfig.Defaults.CpuMathThreadCount);
        }

        public PaddleOcrDetector Detector { get; } = new PaddleOcrDetector();

        /// <summary>
        /// false: each region's Rect is the upright box around the detected one
        /// </summary>
        public bool AllowRotateDetection { get; set; }

        public bool Enable180Classification { get; set; }

        public PaddleOcrResult Run(Mat src)
        {
            lock (engine)
            {
                using var bitmap = SKBitmap.Decode(src.ImEncode(".png"));
                var options = RapidOcrOptions.Default with { ImgResize = Detector.MaxSize, DoAngle = Enable180Classification };
                // RapidOcr sorts the lines from the top down; the regions come as a contour search finds them,
                // from the bottom up, which OcrHttpApi reverses into reading order
                var blocks = engine.Detect(bitmap, options).TextBlocks.Reverse();
                return new PaddleOcrResult
                {
                    Regions = blocks.Select(block => new PaddleOcrResultRegion
                    {
                        Rect = ToRotatedRect(block.BoxPoints.Select(p => new Point2f(p.X, p.Y)).ToArray()),
                        Text = block.Text,
                        Score = block.CharScores.Length > 0 ? block.CharScores.Average() : 0f
                    }).ToArray()
                };
            }
        }

        public void Dispose()
        {
            engine.Dispose();
        }

        private RotatedRect ToRotatedRect(Point2f[] points)
        {
            if (AllowRotateDetection)
            {
                return Cv2.MinAreaRect(points);
            }
            var box = Cv2.BoundingRect(points);
            return new RotatedRect(new Point2f(box.X + box.Width / 2f, box.Y + box.Height / 2f), new Size2f(box.Width, box.Height), 0);
        }
    }
}
