// Stand-in for TouchSocket's core (no registry here serves TouchSocket): the setup, container,
// logger, plugin and runner types that the HTTP stand-in beside this file needs. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouchSocket.Core.Config;
using TouchSocket.Core.Dependency;
using TouchSocket.Core.Log;
using TouchSocket.Sockets;

namespace TouchSocket.Core
{
    /// <summary>
    /// A service that is set up from a config, then started
    /// </summary>
    public abstract class SetupConfigObject
    {
        public TouchSocketConfig Config { get; private set; }

        public SetupConfigObject Setup(TouchSocketConfig config)
        {
            Config = config;
            return this;
        }

        public abstract void Start();
    }
}

namespace TouchSocket.Core.Config
{
    public class TouchSocketConfig
    {
        public bool IsUsePlugin { get; private set; }

        public Container Container { get; } = new Container();

        public IPHost[] ListenIPHosts { get; private set; } = Array.Empty<IPHost>();

        public TouchSocketConfig UsePlugin()
        {
            IsUsePlugin = true;
            return this;
        }

        public TouchSocketConfig ConfigureContainer(Action<Container> action)
        {
            action(Container);
            return this;
        }

        public TouchSocketConfig SetListenIPHosts(IPHost[] hosts)
        {
            ListenIPHosts = hosts;
            return this;
        }
    }
}

namespace TouchSocket.Core.Dependency
{
    public class Container
    {
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public Container SetSingletonLogger<TLogger>() where TLogger : ILog, new()
        {
            singletons[typeof(ILog)] = new TLogger();
            return this;
        }

        public T Resolve<T>()
        {
            return singletons.TryGetValue(typeof(T), out var value) ? (T)value : default;
        }
    }
}

namespace TouchSocket.Core.Log
{
    public interface ILog
    {
        void Exception(Exception ex);
    }

    public class ConsoleLogger : ILog
    {
        public void Exception(Exception ex)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} | Error | {ex}");
        }
    }
}

namespace TouchSocket.Core.Plugins
{
    public interface IPlugin
    {
        Task HandleAsync(object sender, EventArgs e);
    }

    public class PluginsManager
    {
        private IPlugin[] plugins = Array.Empty<IPlugin>();

        public void Add(IPlugin plugin)
        {
            plugins = plugins.Append(plugin).ToArray();
        }

        public async Task RaiseAsync(object sender, EventArgs e)
        {
            foreach (var plugin in plugins)
            {
                await plugin.HandleAsync(sender, e);
            }
        }
    }
}

namespace TouchSocket.Core.Run
{
    public static class BackgroundRunner
    {
        /// <summary>
        /// Runs the work on the thread pool; what it throws goes to the log
        /// </summary>
        public static void Run(Func<Task> work, ILog log)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception ex)
                {
                    log.Exception(ex);
                }
            });
        }
    }
}
