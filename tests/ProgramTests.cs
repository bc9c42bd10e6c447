/*
 * Starts the built program as a child process twice. The test checks that the second launch ends
 * the first, and that a GET /close to the second makes it exit with code 0. Start reads the
 * child's standard output to learn its port and when it is ready.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace LanlaZa.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Starts the built program where model_1 lies and reads its port once it says it is ready
        /// </summary>
        private static (Process, int) Start()
        {
            // The working directory is the test output folder, where the program finds its model
            // files.
            var program = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "LanlaZa"))
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true
            });
            int port = -1;
            string line;
            // Lines are read until the ready line appears; for example, "@ServerPort:8080" has its
            // '@' trimmed and is split on ':', leaving "8080".
            while ((line = program.StandardOutput.ReadLine()) != null && !line.StartsWith("@InitSuccess:Ocr服务初始化完成！"))
            {
                if (line.StartsWith("@ServerPort:"))
                {
                    port = int.Parse(line.Trim('@').Split(':')[1]);
                }
            }
            // A null line means the output ended before the ready line, which happens when the
            // process exits early.
            Assert.NotNull(line);
            Assert.True(port > 0);
            return (program, port);
        }

        [Fact]
        public async Task StartReplacesTheRunningCopyAndCloseEndsIt()
        {
            var (first, _) = Start();
            var (second, port) = Start();

            // Once the second copy is ready, the first must exit within ten seconds.
            Assert.True(first.WaitForExit(10000));
            var answer = await new HttpClient().GetStringAsync($"http://localhost:{port}/close");

            var response = JsonConvert.DeserializeObject<ApiResponse>(answer);
            Assert.Equal((200, "Success"), (response.state, response.msg));
            Assert.True(second.WaitForExit(10000));
            // Exit code 0 shows that /close ended the program normally.
            Assert.Equal(0, second.ExitCode);
        }
    }
}
