/*
 * HTTP front end for OCR. GETs either trigger shutdown or get a 404-state reply, while POSTs with
 * a JSON body are validated and queued on an unbounded channel. One background loop, started by
 * the first POST, drains that queue one request at a time, runs IxdeLixOfflineOcrApi.OCR and
 * answers each queued request itself. RunServer binds to localhost, retries on random ports, and
 * registers this plugin after the service starts.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Channels;
using TouchSocket.Http;
using TouchSocket.Http.Plugins;
using TouchSocket.Sockets;
using TouchSocket.Core;
using TouchSocket.Core.Config;
using TouchSocket.Core.Dependency;
using TouchSocket.Core.Run;
using TouchSocket.Core.Plugins;

namespace LanlaZa
{
    public class OcrHttpApi : HttpPluginBase
    {
        static bool ChannelIsRunning = false;

        static readonly object ChannelLock = new object();

        Channel<ChannelReaderModel> channel;

        protected override void OnGet(ITcpClientBase client, HttpContextEventArgs e)
        {
            // This is a substring match: "/close", "/closeAll" or any URL containing "close" shuts
            // the program down. The reply is sent before the flag is set.
            if (e.Context.Request.RelativeURL.Contains("close"))
            {
                e.Context.Response.FromJson(JsonUtil.ObjectToJson(ApiResponse.BuildSuccessResponse(200, null, "Success"))).Answer();
                ExitApplication();
                // 做一些退出操作
            }
            else
            {
                e.Context.Response.FromJson(JsonUtil.ObjectToJson(ApiResponse.BuildFaildResponse(404))).Answer();
            }

            base.OnGet(client, e);
        }

        protected override Task OnPostAsync(ITcpClientBase client, HttpContextEventArgs e)
        {
            // The lock lets only one thread start the consumer. Because this runs before the write
            // below, the channel exists before anything is written to it.
            lock (ChannelLock)
            {
                if (!ChannelIsRunning)
                {
                    ChannelTaskAsync();
                }
            }
            // JsonToObject returns null for a body that is not valid JSON, and the check below
            // treats that like a missing image.
            OcrRequestBody ocrRequestBody = JsonUtil.JsonToObject<OcrRequestBody>(e.Context.Request.GetBody());
            if (ocrRequestBody is null || ocrRequestBody.image is null)
            {
                e.Context.Response.FromJson(JsonUtil.ObjectToJson(ApiResponse.BuildFaildResponse(-1, null, "啥也不是！"))).Answer();
                return Task.CompletedTask;
            }
            // Strips a data-URL prefix, so "data:image/png;base64,AAAA" becomes "AAAA".
            if (ocrRequestBody.image.Contains("data:image"))
            {
                int index = ocrRequestBody.image.IndexOf(',');
                ocrRequestBody.image = ocrRequestBody.image.Substring(index+1);
            }
            // Reads the static class's flag, so requests are refused until App.Main has finished
            // Initialization.
            if (!IxdeLixOfflineOcrApi.Initializationed)
            {
                e.Context.Response.FromJson(JsonUtil.ObjectToJson(ApiResponse.BuildFaildResponse(-1, null, "引擎没初始化！"))).Answer();
                return Task.CompletedTask;
            }
            // Not awaited, because an unbounded channel accepts the item at once. This handler
            // sends no reply itself; the consumer answers later through the stored context.
            channel.Writer.WriteAsync(new ChannelReaderModel(e, ocrRequestBody));
            return base.OnPostAsync(client, e);

        }

        private void ExitApplication()
        {
            App.ExitFlag = true;
        }

        /// <summary>
        /// On a Start failure it retries on a random port and decrements tryCount. The default of
        /// 10 allows port 2359 plus up to 10 random ports, then returns -1.
        /// </summary>
        public static int RunServer(int port = 2359, int tryCount = 10)
        {
            var service = new HttpService();

            var config = new TouchSocketConfig();
            try
            {
                config.UsePlugin()
                .ConfigureContainer(a =>
                {
                    a.SetSingletonLogger<TouchSocket.Core.Log.ConsoleLogger>();
                })
                .SetListenIPHosts(new IPHost[] { new IPHost($"http://localhost:{port}") }); //添加一个监听
                service.Setup(config)
                  .Start(); //启动

            }
            catch (Exception ex)
            {
                if (tryCount-- > 0)
                {
                    
                    // Random.Next excludes its upper bound, so ports fall in 1024 to 65534. A busy
                    // port simply triggers another retry.
                    port = new Random().Next(1024, 65535);
                    return RunServer(port,tryCount);
                }
                Console.WriteLine(ex.Message);
                return -1;
            }
            service.AddPlugin<OcrHttpApi>();
            Console.WriteLine("Http服务器已启动:" + port);

            return port;
        }

        public void ChannelTaskAsync()
        {
            channel = System.Threading.Channels.Channel.CreateUnbounded<ChannelReaderModel>();
            ChannelIsRunning = true;
            // There is a single consumer task, so OCR calls never overlap and requests are
            // answered in arrival order.
            _ = Task.Run(async () =>
             {
                 while (await channel.Reader.WaitToReadAsync())
                 {
                     while (channel.Reader.TryRead(out var channelReaderModel))
                     {
                         var requestBody = channelReaderModel.ocrRequestBody;
                         var response = IxdeLixOfflineOcrApi.OCR(requestBody.image, requestBody.addWhiteEdge);
                         // Reverses the region list in place before serializing. Failure responses
                         // carry a null list, hence the null-conditional.
                         response.result?.Reverse();
                         string jsonStr = JsonUtil.ObjectToJson(response);
                         channelReaderModel.httpContextEventArgs.Context.Response.FromText(jsonStr).Answer();
                         Console.WriteLine("任务结束，剩余任务数量："+channel.Reader.Count);
                     }
                 }

             });
        }
    }
    public class OcrRequestBody
    {
        /// <summary>
        /// base64或文件路径
        /// </summary>
        public string image;
        /// <summary>
        /// 放大图片倍数
        /// </summary>
        public double scale;
        /// <summary>
        /// 添加白色边框
        /// </summary>
        public bool addWhiteEdge;
    }
}
