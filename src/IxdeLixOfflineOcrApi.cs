/*
 * Wraps a PaddleOCR pipeline of detection, angle classification and recognition. It takes an image
 * as a file path or base64 string, runs the pipeline, and maps each text region to an OcrResult
 * with ordered corner coordinates inside an ApiResponse. IxdeLixOfflineOcrApi is fully static and
 * is what the HTTP queue calls. IxdeLixOfflineOcrApi2 exposes the same flow as instance methods
 * but keeps its engine in its own static field, separate from the first class. OCR requires a
 * prior successful Initialization because it calls the engine directly.
 */
using Masuit.Tools.Logging;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Sdcb.PaddleInference;
using Sdcb.PaddleOCR;
using Sdcb.PaddleOCR.Models;
using Sdcb.PaddleOCR.Models.Local;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
namespace LanlaZa
{
    /// <summary>
    /// The path helpers map only ChineseModelV3 to model files; every other value yields empty
    /// paths.
    /// </summary>
    public enum ModelTypeEnum
    {
        ChineseModelV3,
        EngLishModelV3,
        TraditionChineseModel,
        KoreanModelV3
    }


    /// <summary>
    ///  以进程方式运行的OCR api
    /// </summary>
    public class IxdeLixOfflineOcrApi
    {
        /// <summary>
        /// The current engine. It is null until the first successful Initialization and is replaced
        /// on each later one.
        /// </summary>
        private static PaddleOcrAll all;

        /// <summary>
        /// False while Initialization runs or after it fails. The HTTP handler rejects OCR requests
        /// until this is true.
        /// </summary>
        public static bool Initializationed { get; private set; } = false;

        #region 获取模型路径
        /// <summary>
        /// These paths are relative, so they resolve against the process's current directory.
        /// </summary>
        private static string GetRecModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return "model_1\\ch_PP-OCRv3_rec_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }

        private static string GetClsModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ch_ppocr_mobile_v2.0_cls_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }

        private static string GetDetModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ch_PP-OCRv3_det_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }

        private static string GetLabelModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ppocr_keys_v1.txt";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }

        #endregion

        //获取模型组
        private static FullOcrModel GetModel(ModelTypeEnum modelType)
        {
            string detDir = GetDetModelPathByEnum(modelType);
            string clsDir = GetClsModelPathByEnum(modelType);
            string recDir = GetRecModelPathByEnum(modelType);
            string keysPath = GetLabelModelPathByEnum(modelType);

            //创建模型
            var detectionModel = DetectionModel.FromDirectory(detDir);
            var classificationModel = ClassificationModel.FromDirectory(clsDir);
            // Detection and classification load from a directory alone. Recognition also takes the
            // character key file and is loaded as a V3 model. All four paths come from the same
            // enum value.
            var recognizationModel = RecognizationModel.FromDirectory(recDir, keysPath, ModelVersion.V3);

            //构建模型组
            return new FullOcrModel(detectionModel, classificationModel, recognizationModel);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public static bool Initialization(
            ModelTypeEnum modelType = ModelTypeEnum.ChineseModelV3,
            bool EnableGLog = false,
            int maxSize = 2500,
            int cpuMathThreadCount = 2,
            bool useMkldnn = true,
            bool useGpu = false,
            bool allowRotateDetection = false,
            bool enable180Classification = false

        )
        {
            // Cleared first so the flag stays false if any step below throws. It becomes true only
            // after the detector limit has been applied.
            Initializationed = false;
            try
            {
                // PaddleConfig.Defaults is process-wide state, so these settings are made before
                // the engine is built and are shared with IxdeLixOfflineOcrApi2.
                PaddleConfig.Defaults.EnableGLog = EnableGLog;
                PaddleConfig.Defaults.UseMkldnn = useMkldnn;
                PaddleConfig.Defaults.CpuMathThreadCount = cpuMathThreadCount;
                PaddleConfig.Defaults.UseGpu = useGpu;
                // The swap runs in this order: build the new engine, publish it, then dispose the
                // old one. If construction throws, all still holds the previous engine undisposed,
                // while Initializationed reads false.
                PaddleOcrAll old = all;
                all = new PaddleOcrAll(GetModel(modelType))
                {
                    AllowRotateDetection = allowRotateDetection,//允许识别有角度的文字
                    Enable180Classification = enable180Classification,//允许识别旋转角度大于90度的文字
                };
                old?.Dispose();
                // The detection size limit is applied to the new detector after construction. It
                // defaults to 2500 and can be changed later through MaxSize.
                all.Detector.MaxSize = maxSize;

                Initializationed = true;
            }
            catch (Exception e)
            {
                Initializationed = false;
                Console.WriteLine(e);
                LogManager.Error(e);
                // The exception is rethrown after logging to the console and LogManager, so this
                // method either returns true or throws.
                throw e;
            }

            return Initializationed;
        }

        /// <summary>
        /// 异步初始化
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> InitializationAnsyc(
                    ModelTypeEnum modelType = ModelTypeEnum.ChineseModelV3,
                    bool EnableGLog = false,
                    int maxSize = 2500,
                    int cpuMathThreadCount = 2,
                    bool useMkldnn = true,
                    bool useGpu = false,
            bool allowRotateDetection = false,
            bool enable180Classification = false
                )
        {
            // Runs Initialization synchronously on the calling thread; Task.FromResult only wraps
            // the finished result.
            return await Task.FromResult(Initialization(modelType, EnableGLog, maxSize, cpuMathThreadCount, useMkldnn, useGpu, allowRotateDetection, enable180Classification));
        }

        /// <summary>
        /// The image must be an existing file path or bare base64; OnPostAsync strips any data-URL
        /// prefix first. Decode failures and empty images return state -1 with a message. Success
        /// returns state 200, msg "OK", the regions and the engine time in milliseconds.
        /// </summary>
        public static ApiResponse OCR(string image, bool IsAddWhiteEdge = false)
        {
            Mat src;
            // A base64 string is not an existing file, so it takes the decode branch. A path to a
            // missing file also lands there and ends as the data-error response.
            if (File.Exists(image))
            {
                //第二个参数反应图片的类型
                //Unchanged = -1 图片什么样就什么样，读取图片时的默认格式
                //Grayscale = 0       图片读取为灰度图片
                //Color = 1    图片读取三通道（彩色）图片
                src = Cv2.ImRead(image, ImreadModes.Color); //读取图片，定义一个变量来保存图片
            }
            else
            {
                //Base64图片转为 Mat 对象
                Bitmap bit = Base64StringToImage(image); //自定义
                if (bit is null)
                {
                    return ApiResponse.BuildFaildResponse(-1, null, "图片数据异常！");
                }

                // The bitmap is disposed as soon as it is converted, so src is the only image kept
                // from here on.
                src = BitmapConverter.ToMat(bit); //第三方函数
                bit.Dispose();
            }

            // ImRead returns an empty Mat for a file it cannot decode, and that case is caught
            // here.
            if (src.Empty()) //如果图片数据为空
            {
                src.Dispose();
                return ApiResponse.BuildFaildResponse(-1, null, "图片数据为空！请检查图片数据");
            }

            if (IsAddWhiteEdge)
            {
                //添加白色边框
                Mat old = src;
                // AddWhiteEdge returns a new, larger Mat, so the original is disposed. Coordinates
                // are then measured on the padded image: with a 48 px border, a region at x=10 in
                // the original is reported near x=58.
                src = MatUtils.AddWhiteEdge(src);
                old.Dispose();
            }


            // The timing brackets only the engine run, not file reading, decoding or padding.
            var startTime = DateTime.Now;
            var results = all.Run(src);
            var endTime = DateTime.Now;
            src.Dispose();
            List<OcrResult> value = new List<OcrResult>();
            foreach (PaddleOcrResultRegion region in results.Regions)
            {
                OcrResult ocrResult = new OcrResult
                {
                    text = region.Text,
                    score = region.Score
                };

                // The region's rotated rectangle gives four corners. They are reordered to
                // top-left, top-right, bottom-right, bottom-left, so x1..x4 and y1..y4 follow that
                // order.
                var rectList = OrderToRect(region.Rect.Points()).ToList();//获取识别区域
                // Corners can fall outside the image, so negatives are clamped to 0. For example,
                // an x of -3.4 is reported as 0.
                ocrResult.x1 = Math.Max(rectList[0].ToPoint().X, 0);//左上角x坐标
                ocrResult.x2 = Math.Max(rectList[1].ToPoint().X, 0);//右上角 x坐标
                ocrResult.x3 = Math.Max(rectList[2].ToPoint().X, 0);//右下角 x坐标
                ocrResult.x4 = Math.Max(rectList[3].ToPoint().X, 0);//左下角 x坐标


                ocrResult.y1 = Math.Max(rectList[0].ToPoint().Y, 0);//左上角y坐标
                ocrResult.y2 = Math.Max(rectList[1].ToPoint().Y, 0);//右上角 y坐标
                ocrResult.y3 = Math.Max(rectList[2].ToPoint().Y, 0);//右下角 y坐标
                ocrResult.y4 = Math.Max(rectList[3].ToPoint().Y, 0);//左下角 y坐标
                value.Add(ocrResult);
            }

            var useTime = (endTime - startTime).TotalMilliseconds;
            return new ApiResponse()
            {
                state = 200,
                msg = "OK",
                useTime = useTime,
                result = value
            };
        }

        /// <summary>
        /// Runs OCR synchronously on the caller's thread; the returned task is already completed.
        /// </summary>
        public static async Task<ApiResponse> OcrAsync(string image, bool IsAddWhiteEdge = false)
        {
            return await Task.FromResult(OCR(image, IsAddWhiteEdge));
        }

        /// <summary>
        /// 最大检测边长限制
        /// </summary>
        public static int MaxSize
        {
            // The setter needs an initialized engine and a positive value, otherwise it throws
            // ArgumentException. The getter returns -1 while no engine exists.
            set
            {
                if (all is null)
                {
                    throw new ArgumentException("Value Errer...");
                }

                if (value > 0)
                {
                    all.Detector.MaxSize = value;
                }
                else
                {
                    throw new ArgumentException("Value Errer...");
                }
            }

            get
            {
                return all?.Detector.MaxSize ?? -1;
            }
        }


        private static string ImgToBase64String(Bitmap bmp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null on any failure, such as invalid base64 or bytes that are not an image. A
        /// JPEG is returned as decoded, over its still-open stream. Any other format is re-encoded
        /// as JPEG and reloaded, so PNG or BMP input goes through JPEG compression before OCR.
        /// </summary>
        private static Bitmap Base64StringToImage(string strbase64)
        {
            try
            {
                byte[] arr = Convert.FromBase64String(strbase64);
                //判断数据格式，若不是jpeg格式，需要转变为jpeg格式
                MemoryStream ms2 = new MemoryStream(arr);
                Bitmap bmp2 = new Bitmap(ms2);
                // jepg,bmp,png,tiff,gif,icon,emf,exif,memoryBMP,wmf
                if (bmp2.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Jpeg.Guid)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        try
                        {
                            // The source bitmap and its stream are released only after the JPEG
                            // bytes are written. The new Bitmap gets its own stream over a copy of
                            // those bytes, so closing ms afterwards does not affect it.
                            bmp2.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                            bmp2.Dispose();
                            ms2.Close();
                            //Bitmap要求其流在它存在期间保持打开
                            Bitmap bmp = new Bitmap(new MemoryStream(ms.ToArray()));
                            ms.Close();
                            return bmp;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                            return null;
                        }
                    }
                }
                else
                {
                    return bmp2;
                }
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Splits the corners into the two smallest-X and two largest-X points, then takes the
        /// smaller Y of each pair as the top. Example: (10,5),(50,8),(48,30),(12,28) sort to
        /// (10,5),(12,28),(48,30),(50,8). The left pair gives top (10,5) and bottom (12,28); the
        /// right pair gives top (50,8) and bottom (48,30).
        /// </summary>
        private static IEnumerable<Point2f> OrderToRect(IEnumerable<Point2f> point2Fs)
        {
            // Any count other than four yields null instead of a list.
            if (point2Fs.Count() != 4)
            {
                return null;
            }

            List<Point2f> corners = new List<Point2f>();
            List<Point2f> sortedByX = point2Fs.OrderBy(p => p.X).ToList();
            // On equal Y, the strict comparison picks the second point of the pair as the top.
            Point2f leftTop = (sortedByX[0].Y < sortedByX[1].Y) ? sortedByX[0] : sortedByX[1];
            Point2f leftBottom = leftTop.Equals(sortedByX[0]) ? sortedByX[1] : sortedByX[0];
            Point2f rightTop = (sortedByX[2].Y < sortedByX[3].Y) ? sortedByX[2] : sortedByX[3];
            Point2f rightBottom = rightTop.Equals(sortedByX[2]) ? sortedByX[3] : sortedByX[2];
            corners.Add(leftTop);
            corners.Add(rightTop);
            corners.Add(rightBottom);
            corners.Add(leftBottom);
            return corners;
        }
    }
    /// <summary>
    ///  以C#后端调用方式运行的OCR api 
    /// </summary>
    public class IxdeLixOfflineOcrApi2
    {
        /// <summary>
        /// Static, so every instance of this class shares one engine, separate from the one in
        /// IxdeLixOfflineOcrApi.
        /// </summary>
        private static PaddleOcrAll all;

        /// <summary>
        /// Also static, so it reflects the last Initialization made through any instance.
        /// </summary>
        public static bool Initializationed { get; private set; } = false;

        #region 获取模型路径
        private string GetRecModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return "model_1\\ch_PP-OCRv3_rec_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }
        private string GetClsModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ch_ppocr_mobile_v2.0_cls_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }
        private string GetDetModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ch_PP-OCRv3_det_infer";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }
        private string GetLabelModelPathByEnum(ModelTypeEnum typeEnum)
        {
            switch (typeEnum)
            {
                case ModelTypeEnum.ChineseModelV3:
                    return @"model_1\ppocr_keys_v1.txt";
                case ModelTypeEnum.EngLishModelV3:
                    return "";
                default:
                    return "";
            }
        }
        #endregion

        //获取模型组
        private FullOcrModel GetModel(ModelTypeEnum modelType)
        {
            string detDir = GetDetModelPathByEnum(modelType);
            string clsDir = GetClsModelPathByEnum(modelType);
            string recDir = GetRecModelPathByEnum(modelType);
            string keysPath = GetLabelModelPathByEnum(modelType);

            //创建模型
            var detectionModel = DetectionModel.FromDirectory(detDir);
            var classificationModel = ClassificationModel.FromDirectory(clsDir);
            var recognizationModel = RecognizationModel.FromDirectory(recDir, keysPath, ModelVersion.V3);

            //构建模型组
            return new FullOcrModel(detectionModel, classificationModel, recognizationModel);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public bool Initialization(
            ModelTypeEnum modelType = ModelTypeEnum.ChineseModelV3,
            int maxSize = 2500,
            int cpuMathThreadCount = 2,
            bool useMkldnn = true,
            bool useGpu = false,
            bool allowRotateDetection = false,
            bool enable180Classification = false

        )
        {
            // Unlike the static class, failures here are logged and swallowed, so the method
            // returns false and all keeps any previous engine. EnableGLog is not set, so
            // PaddleConfig.Defaults keeps whatever value it last had.
            Initializationed = false;
            try
            {

                PaddleConfig.Defaults.UseMkldnn = useMkldnn;
                PaddleConfig.Defaults.CpuMathThreadCount = cpuMathThreadCount;
                PaddleConfig.Defaults.UseGpu = useGpu;
                PaddleOcrAll old = all;
                all = new PaddleOcrAll(GetModel(modelType))
                {
                    AllowRotateDetection = allowRotateDetection,//允许识别有角度的文字
                    Enable180Classification = enable180Classification,//允许识别旋转角度大于90度的文字
                };
                old?.Dispose();
                all.Detector.MaxSize = maxSize;

                Initializationed = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                LogManager.Error(e);
            }

            return Initializationed;
        }
        /// <summary>
        /// Fixed to ChineseModelV3 with two CPU threads, MKLDNN on, GPU off and both rotation
        /// options off; only maxSize comes from the caller. The bool result is returned boxed as
        /// object.
        /// </summary>
        public async Task<object> InitializationAnsyc(int maxSize)
        {
            return await Task.FromResult(Initialization(
                modelType: ModelTypeEnum.ChineseModelV3,
                maxSize: maxSize,
                cpuMathThreadCount: 2,
                useMkldnn: true,
                useGpu: false
                ));
        }

        /// <summary>
        /// Ignores data and returns the application's base directory.
        /// </summary>
        public async Task<object> TestFunction1(string data)
        {
            return await Task.FromResult(AppDomain.CurrentDomain.BaseDirectory);
        }

        public string TestFunction2(string str)
        {
            return "TestFunction2 Ok:" +str;
        }

        public string TestFunction3(string str = "default str")
        {
            return "TestFunction3 Ok:" + str;
        }

        /// <summary>
        /// Uses the same input handling and region mapping as IxdeLixOfflineOcrApi.OCR. The
        /// differences: each recognized text is echoed to the console, the timing goes into msg,
        /// and the useTime field keeps its default 0.
        /// </summary>
        public ApiResponse OCR(string image, bool IsAddWhiteEdge = false)
        {
            Mat src;
            if (File.Exists(image))
            {
                //第二个参数反应图片的类型 
                //Unchanged = -1 图片什么样就什么样，读取图片时的默认格式
                //Grayscale = 0 	图片读取为灰度图片
                //Color = 1 	图片读取三通道（彩色）图片
                src = Cv2.ImRead(image, ImreadModes.Color); //读取图片，定义一个变量来保存图片
            }
            else
            {
                //Base64图片转为 Mat 对象
                Bitmap bit = Base64StringToImage(image); //自定义
                if (bit is null)
                {
                    return ApiResponse.BuildFaildResponse(-1, null, "图片数据异常！");
                }
                src = BitmapConverter.ToMat(bit); //第三方函数
                bit.Dispose();
            }
            if (src.Empty()) //如果图片数据为空
            {
                src.Dispose();
                return ApiResponse.BuildFaildResponse(-1, null, "图片数据为空！请检查图片数据");
            }
            if (IsAddWhiteEdge)
            {
                //添加白色边框
                Mat old = src;
                src = MatUtils.AddWhiteEdge(src);
                old.Dispose();
            }
            var startTime = DateTime.Now;

            var results = all.Run(src);

            var endTime = DateTime.Now;
            src.Dispose();

            List<OcrResult> value = new List<OcrResult>();
            foreach (PaddleOcrResultRegion region in results.Regions)
            {
                OcrResult ocrResult = new OcrResult
                {
                    text = region.Text,
                    score = region.Score,
                };
                Console.WriteLine(region.Text);
                var rectList = OrderToRect(region.Rect.Points()).ToList();//获取识别区域
                ocrResult.x1 = Math.Max(rectList[0].ToPoint().X, 0);//左上角x坐标
                ocrResult.x2 = Math.Max(rectList[1].ToPoint().X, 0);//右上角 x坐标
                ocrResult.x3 = Math.Max(rectList[2].ToPoint().X, 0);//右下角 x坐标
                ocrResult.x4 = Math.Max(rectList[3].ToPoint().X, 0);//左下角 x坐标


                ocrResult.y1 = Math.Max(rectList[0].ToPoint().Y, 0);//左上角y坐标
                ocrResult.y2 = Math.Max(rectList[1].ToPoint().Y, 0);//右上角 y坐标
                ocrResult.y3 = Math.Max(rectList[2].ToPoint().Y, 0);//右下角 y坐标
                ocrResult.y4 = Math.Max(rectList[3].ToPoint().Y, 0);//左下角 y坐标
                value.Add(ocrResult);

            }
            var useTime = (endTime - startTime).TotalMilliseconds;
            // Times over 1000 ms are reported with 200 subtracted. For example, 1500 ms gives
            // "OK:UseTime:1300ms", while 800 ms gives "OK:UseTime:800ms".
            return new ApiResponse()
            {
                state = 200,
                msg = $"OK:UseTime:{(useTime > 1000 ? (useTime - 200).ToString() : useTime.ToString())}ms",
                result = value
            };
        }

        public async Task<ApiResponse> OcrAsync(string image, bool IsAddWhiteEdge = false)
        {
            return await Task.FromResult(OCR(image, IsAddWhiteEdge));
        }

        /// <summary>
        /// 最大检测边长限制
        /// </summary>
        public int MaxSize
        {
            // Same contract as the static MaxSize, but it acts on this class's shared static
            // engine.
            set
            {
                if (all is null)
                {
                    throw new ArgumentException("Value Errer...");
                }

                if (value > 0)
                {
                    all.Detector.MaxSize = value;
                }
                else
                {
                    throw new ArgumentException("Value Errer...");
                }
            }

            get
            {
                return all?.Detector.MaxSize ?? -1;
            }
        }


        private string ImgToBase64String(Bitmap bmp)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                return Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the static class, there is no JPEG re-encoding: the decoded bitmap of any format
        /// is returned over its open stream. Returns null on any failure.
        /// </summary>
        private Bitmap Base64StringToImage(string strbase64)
        {
            try
            {
                byte[] arr = Convert.FromBase64String(strbase64);
                MemoryStream ms = new MemoryStream(arr);
                Bitmap bmp = new Bitmap(ms); //流在Bitmap存在期间保持打开
                return bmp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same ordering as IxdeLixOfflineOcrApi.OrderToRect: top-left, top-right, bottom-right,
        /// bottom-left.
        /// </summary>
        private IEnumerable<Point2f> OrderToRect(IEnumerable<Point2f> point2Fs)
        {
            if (point2Fs.Count() != 4)
            {
                return null;
            }

            List<Point2f> corners = new List<Point2f>();
            List<Point2f> sortedByX = point2Fs.OrderBy(p => p.X).ToList();
            Point2f leftTop = (sortedByX[0].Y < sortedByX[1].Y) ? sortedByX[0] : sortedByX[1];
            Point2f leftBottom = leftTop.Equals(sortedByX[0]) ? sortedByX[1] : sortedByX[0];
            Point2f rightTop = (sortedByX[2].Y < sortedByX[3].Y) ? sortedByX[2] : sortedByX[3];
            Point2f rightBottom = rightTop.Equals(sortedByX[2]) ? sortedByX[3] : sortedByX[2];
            corners.Add(leftTop);
            corners.Add(rightTop);
            corners.Add(rightBottom);
            corners.Add(leftBottom);
            return corners;
        }
    }

}
