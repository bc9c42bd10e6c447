// Stand-in for TouchSocket's HTTP server (no registry here serves TouchSocket), handing the HTTP
// work on to System.Net.HttpListener: only what OcrHttpApi and ChannelReaderModel call. See README.md.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TouchSocket.Core;
using TouchSocket.Core.Log;
using TouchSocket.Core.Plugins;
using TouchSocket.Core.Run;
using TouchSocket.Sockets;

namespace TouchSocket.Sockets
{
    public interface ITcpClientBase
    {
    }

    public class IPHost
    {
        public IPHost(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }
}

namespace TouchSocket.Http
{
    public class HttpService : SetupConfigObject
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly PluginsManager plugins = new PluginsManager();

        /// <summary>
        /// Listens on the config's hosts; throws when one cannot be had
        /// </summary>
        public override void Start()
        {
            foreach (var host in Config.ListenIPHosts)
            {
                listener.Prefixes.Add(host.Uri.TrimEnd('/') + "/");
            }
            listener.Start();
            var log = Config.Container.Resolve<ILog>() ?? new ConsoleLogger();
            BackgroundRunner.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var e = new HttpContextEventArgs(new HttpContext(await listener.GetContextAsync()));
                    // Each request gets a new, empty client object here. TouchSocket passes the
                    // connected client with its address and port.
                    BackgroundRunner.Run(() => plugins.RaiseAsync(new HttpSocketClient(), e), log);
                }
            }, log);
        }

        public T AddPlugin<T>() where T : IPlugin, new()
        {
            if (!Config.IsUsePlugin)
            {
                throw new InvalidOperationException("UsePlugin() is not set in the config");
            }
            var plugin = new T();
            plugins.Add(plugin);
            return plugin;
        }

        private sealed class HttpSocketClient : ITcpClientBase
        {
        }
    }

    public class HttpContextEventArgs : EventArgs
    {
        public HttpContextEventArgs(HttpContext context)
        {
            Context = context;
        }

        public HttpContext Context { get; }
    }

    public class HttpContext
    {
        public HttpContext(HttpListenerContext context)
        {
            Request = new HttpRequest(context.Request);
            Response = new HttpResponse(context.Response);
        }

        public HttpRequest Request { get; }

        public HttpResponse Response { get; }
    }

    public class HttpRequest
    {
        private readonly HttpListenerRequest request;

        private string body;

        public HttpRequest(HttpListenerRequest request)
        {
            this.request = request;
        }

        public string Method => request.HttpMethod;

        /// <summary>
        /// The path and query, e.g. /close
        /// </summary>
        public string RelativeURL => request.RawUrl;

        public string GetBody()
        {
            if (body is null)
            {
                using var reader = new StreamReader(request.InputStream, request.ContentEncoding);
                body = reader.ReadToEnd();
            }
            return body;
        }
    }

    public class HttpResponse
    {
        private readonly HttpListenerResponse response;

        private byte[] content = Array.Empty<byte>();

        public HttpResponse(HttpListenerResponse response)
        {
            this.response = response;
        }

        public HttpResponse FromJson(string json)
        {
            return SetContent(json, "application/json; charset=utf-8");
        }

        public HttpResponse FromText(string text)
        {
            return SetContent(text, "text/plain; charset=utf-8");
        }

        private HttpResponse SetContent(string text, string contentType)
        {
            content = Encoding.UTF8.GetBytes(text);
            response.ContentType = contentType;
            return this;
        }

        /// <summary>
        /// Sends the response and ends the request
        /// </summary>
        public void Answer()
        {
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content);
            response.Close();
        }
    }
}

namespace TouchSocket.Http.Plugins
{
    public abstract class HttpPluginBase : IPlugin
    {
        Task IPlugin.HandleAsync(object sender, EventArgs e)
        {
            var client = (ITcpClientBase)sender;
            var args = (HttpContextEventArgs)e;
            switch (args.Context.Request.Method)
            {
                case "GET":
                    OnGet(client, args);
                    return Task.CompletedTask;
                case "POST":
                    return OnPostAsync(client, args);
                default:
                    return Task.CompletedTask;
            }
        }

        protected virtual void OnGet(ITcpClientBase client, HttpContextEventArgs e)
        {
        }

        protected virtual Task OnPostAsync(ITcpClientBase client, HttpContextEventArgs e)
        {
            return Task.CompletedTask;
        }
    }
}
