/*
 * Process entry point. It kills other running processes named after this assembly, starts the HTTP
 * server, then initializes the OCR engine, and idles until ExitFlag is set. Progress and errors go
 * to stdout as lines starting with @.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace LanlaZa
{
    internal class App
    {
        public static bool ExitFlag;

        public static void Main(string[] args)
        {
            var name = typeof(App).Assembly.GetName().Name;
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.Equals(name) && process.Id != Process.GetCurrentProcess().Id)
                {
                    process.Kill();
                }
            }
            // The server starts before the engine, so POSTs that arrive in between get the
            // not-initialized reply.
            int port = OcrHttpApi.RunServer();
            if (port < 0)
            {
                Console.WriteLine("@Error:Ocr服务器启动失败！");
                return;
            }
            Console.WriteLine($"@ServerPort:{port}@");
            if (!IxdeLixOfflineOcrApi.Initialization())
            {
                Console.WriteLine("@Error:Ocr服务初始化失败！");
                return;
            }
            Console.WriteLine("@InitSuccess:Ocr服务初始化完成！");
            // A GET whose URL contains "close" sets ExitFlag, and this loop notices it within
            // about 100 ms.
            while (!ExitFlag)
            {
                Thread.Sleep(100);
            }
        }
    }
}
