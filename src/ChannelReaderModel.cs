using TouchSocket.Http;

namespace LanlaZa
{
    internal class ChannelReaderModel
    {
        public HttpContextEventArgs httpContextEventArgs { get; set; }

        public OcrResqustBody ocrResqustBody { get; set; }

        public ChannelReaderModel(HttpContextEventArgs httpContextEventArgs, OcrResqustBody ocrResqustBody)
        {
            this.httpContextEventArgs = httpContextEventArgs;
            this.ocrResqustBody = ocrResqustBody;
        }
    }
}
