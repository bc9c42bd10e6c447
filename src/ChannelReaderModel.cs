/*
 * Pairs a pending HTTP request with its parsed body, so the queue consumer can run OCR and answer
 * that same request later.
 */
using TouchSocket.Http;

namespace LanlaZa
{
    internal class ChannelReaderModel
    {
        public HttpContextEventArgs httpContextEventArgs { get; set; }

        public OcrRequestBody ocrRequestBody { get; set; }

        public ChannelReaderModel(HttpContextEventArgs httpContextEventArgs, OcrRequestBody ocrRequestBody)
        {
            this.httpContextEventArgs = httpContextEventArgs;
            this.ocrRequestBody = ocrRequestBody;
        }
    }
}
