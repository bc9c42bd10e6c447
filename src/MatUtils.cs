/*
 * Image helpers on OpenCV Mats: padding an image with a white border before recognition, and debug
 * windows scaled to a fixed width.
 */
using OpenCvSharp;

namespace LanlaZa
{
    public class MatUtils
    {
        /// <summary>
        /// 往Mat图像上添加白色边框
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static Mat AddWhiteEdge(Mat src)
        {
            // The border is 10% of the shorter side, truncated, but at least 30 px. A 640x480
            // image gives 48 and a 736x576 canvas; a 200x100 image gives 30 and a 260x160 canvas.
            var borderWidth = System.Math.Max((int)(System.Math.Min(src.Width, src.Height) * 0.1f), 30);

            //创建白色背景的Mat
            var whiteBackdropWidth = src.Width + borderWidth * 2;//底板宽度
            var whiteBackdropHeight = src.Height + borderWidth * 2;//底板高度

            // The canvas keeps src's type, so the copy below needs no conversion. The caller owns
            // the returned Mat and remains responsible for src.
            Mat dst = new Mat(whiteBackdropHeight, whiteBackdropWidth, src.Type(),
                new Scalar(255, 255, 255)); //底板

            using Mat srcMask =
                new Mat(dst.Height, dst.Width, MatType.CV_8UC1, Scalar.Black); //原图的大小的蒙版（和白色底板一样大小） 
            srcMask.Rectangle(new Rect(borderWidth, borderWidth, src.Width, src.Height), Scalar.White, -1,
                LineTypes.Link8, 0); //再蒙版上画一个与原图同样大小白色的矩形

            //拷贝图像数据
            //把原图复刻到dst中。
            Rect rect = new Rect(borderWidth, borderWidth, src.Width, src.Height);
            // tmp is a view into dst's pixels at the border offset, so copying into it fills dst.
            using var tmp = new Mat(dst, rect);
            src.CopyTo(tmp);
            return dst;
        }

        /// <summary>
        /// 显示图片
        /// </summary>
        /// <param name="name"></param>
        /// <param name="mat"></param>
        public static void ShowImage(string name, Mat mat)
        {
           
            if (mat is null || mat.Empty())
            {
                System.Console.WriteLine("mat is null");
                return;
            }
            //创建窗口
            Cv2.NamedWindow(name, WindowFlags.Normal);
            Cv2.ImShow(name, mat);
            var width = 600;
            // Width is fixed at 600 and the height keeps the aspect ratio, so a 1200x800 image
            // gets a 600x400 window.
            float scale = (float)width / mat.Width;

            var h= (int)(scale * mat.Height);
            Cv2.ResizeWindow(name, width,h);

        }
        /// <summary>
        /// 显示多张图片
        /// </summary>
        /// <param name="name"></param>
        /// <param name="mats"></param>
        public static void ShowImages(string name, params Mat[] mats)
        {
            for (int i = 0; i < mats.Length; i++)
            {
                ShowImage(name + (i + 1).ToString(), mats[i]);
            }

            // Windows are named name1, name2 and so on; WaitKey(0) blocks until a key is pressed.
            Cv2.WaitKey(0);
        }

    }
}
