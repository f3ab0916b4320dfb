/*
 * Drives the app through Phone.Run with scripted action lines and checks the screens it prints.
 * In-process tests point ISOLATED_STORAGE at a folder, capture Console output and split it into
 * one screen per action. Network tests send the app's requests through WebRequest.DefaultWebProxy,
 * either to Rates.Start on a free port or to a free port where nothing listens. The last test
 * starts the phone as separate dotnet processes that share one settings folder. Parallel runs are
 * off because the tests share the console, the environment, the default proxy and the stubs'
 * static fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Each test starts the app on the phone stand-in, with its settings in a fresh folder.
    public class PhoneTests
    {
        private static readonly string App = typeof(汇率查询.App).Assembly.Location;

        private static string Run(string actions, string store = null)
        {
            // A fresh folder gives ApplicationSettings a new file to load from, so no settings
            // carry over from an earlier test unless a store is passed in.
            Environment.SetEnvironmentVariable("ISOLATED_STORAGE", store ?? Directory.CreateTempSubdirectory().FullName);
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Phone.Run(typeof(汇率查询.App).Assembly, new StringReader(actions));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is read and then released for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Screen(string output, int index)
        {
            // Phone.Run writes "> " before each echoed action, so index 0 is the start screen with
            // the tile line and index k is the screen after the k-th action; for "tap a\ntap b\n",
            // index 2 follows tap b.
            return output.Split("> ")[index];
        }

        [Fact]
        public void StartShowsTitleCurrenciesAndTile()
        {
            var output = Run("pick listPicker1 ZMK\npick listPicker2 ZMK\npick listPicker2 AED\n");
            Assert.Contains("汇率查询", Screen(output, 0));
            Assert.Contains("tile: Background.png / back: Money... on Background2.png", Screen(output, 0));
            Assert.Contains("listPicker1: 赞比亚克瓦查 (ZMK)", Screen(output, 2));
            Assert.Contains("listPicker2: 赞比亚克瓦查 (ZMK)", Screen(output, 2));
            Assert.Contains("listPicker2: 阿联酋迪拉姆 (AED)", Screen(output, 3));
        }

        [Fact]
        public void EmptyAmountIsRefusedAndNothingIsSent()
        {
            // Nothing listens at this proxy, so any request the app sent would fail and show the
            // network error text; its absence shows that no request went out.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            var output = Run("tap button1\ntap button2\n");
            Assert.Contains("MessageBox: 货币数量不能为空！", Screen(output, 1));
            Assert.Contains("MessageBox: 货币数量不能为空！", Screen(output, 2));
            Assert.DoesNotContain("网络异常", output);
        }

        [Fact]
        public void ConvertsBothWaysBetweenPickedCurrencies()
        {
            var port = FreePort();
            Rates.Start(port);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            var output = Run("type textBox1 100\npick listPicker1 CNY\npick listPicker2 USD\ntap button1\ntap button2\npick listPicker2 EUR\ntap button2\n");
            // Screen 4 follows tap button1. Each button line must end right after its bracket,
            // because Show adds " (disabled)" to a disabled button, so both buttons are enabled
            // again once the reply is in.
            Assert.Contains("textBox2: 15.8228", Screen(output, 4));
            Assert.Contains("progress: idle", Screen(output, 4));
            Assert.Contains("[转换 ↓]\n", Screen(output, 4));
            Assert.Contains("[转换 ↑]\n", Screen(output, 4));
            // Converting 15.8228 back gives 100.0001, not 100, because the service rounds each
            // answer to at most four decimals. Screen 7 converts the same textBox2 amount after
            // listPicker2 is changed to EUR.
            Assert.Contains("textBox1: 100.0001", Screen(output, 5));
            Assert.Contains("textBox1: 125.0001", Screen(output, 7));
        }

        [Fact]
        public void FailedRequestShowsNetworkError()
        {
            var port = FreePort();
            Rates.Start(port);
            foreach (var proxy in new[] { port, FreePort() })
            {
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + proxy);
                // Covers two kinds of failure: the service is reached with the amount abc, or
                // nothing listens at the proxy port.
                var output = Run(proxy == port ? "type textBox1 abc\ntap button1\n" : "type textBox1 1\ntap button1\n");
                Assert.Contains("MessageBox: 网络异常，请检查！", Screen(output, 2));
                Assert.Contains("[转换 ↓]\n", Screen(output, 2));
                Assert.Contains("[转换 ↑]\n", Screen(output, 2));
            }
        }

        [Fact]
        public void AmountsAndCurrenciesAreKeptAcrossStarts()
        {
            var store = Directory.CreateTempSubdirectory().FullName;
            string Start(string actions)
            {
                // Separate processes give each start fresh static state (Application.Current,
                // PhoneApplicationFrame.First and the cached settings), as a real restart would;
                // only the shared store folder links them.
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
                start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Phone.dll"));
                start.ArgumentList.Add(App);
                start.Environment["ISOLATED_STORAGE"] = store;
                using var phone = Process.Start(start);
                phone.StandardInput.Write(actions);
                // Closing the input makes ReadLine return null, which ends Phone.Run as back does,
                // so the first start also raises Closing. Output is read to the end before
                // WaitForExit so that a full pipe cannot stall the child.
                phone.StandardInput.Close();
                var output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                return output;
            }
            Start("type textBox1 100\npick listPicker1 EUR\npick listPicker2 JPY\ntype textBox2 7\n");
            var screen = Screen(Start("back\n"), 0);
            Assert.Contains("textBox1: 100\n", screen);
            Assert.Contains("listPicker1: 欧元 (EUR)", screen);
            Assert.Contains("textBox2: 7\n", screen);
            Assert.Contains("listPicker2: 日元 (JPY)", screen);
        }
    }
}
