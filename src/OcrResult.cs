/*
 * One recognized region: its text, a confidence score, and four integer corners clamped at zero.
 */
namespace LanlaZa
{
    public class OcrResult
    {
        public int x1;

        public int y1;

        public int x2;

        public int y2;

        public int x3;

        public int y3;

        public int x4;

        public int y4;

        public float score;

        public string text;
    }
}
