// The rescue media's download (address from AppConfig, the download client, the config and the
// MD5 check as RescueUsbViewModel runs them) and its format and burn steps through PipeClient against the
// engine stand-in. RescueUsbViewModel reports its results through the WPF dispatcher, which does not load
// under Mono, so the tests stop at the client's non-WPF classes it calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using EngineStandIn;
using TS.Downloader;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Service;
using Xunit;

namespace ClientTests
{
    [Collection("engine")] // PipeClient's engine pipes: not at the same time as the disk list test
    public sealed class RescueMediaTests
    {
        private static AsyncCompletedEventArgs Download(string url, string folder, string name, object state)
        {
            var client = SingleDownloadClient.Instance;
            var done = new ManualResetEventSlim();
            AsyncCompletedEventArgs result = null;
            AsyncCompletedEventHandler handler = (s, e) => { result = e; done.Set(); };
            client.Dispose();
            client.UserState = state;
            client.AutoReconnectTimes = 2;
            client.DownloadFileCompleted += handler;
            try
            {
                client.DownloadFileAsync(url, folder, name);
                Assert.True(done.Wait(20000), "download did not complete");
            }
            finally
            {
                client.DownloadFileCompleted -= handler;
            }
            return result;
        }

        [Fact]
        public void PEDownload_ConfigFromSetting_ImageMatchesMd5_MissingSourceFails()
        {
            string root = Path.Combine(Path.GetTempPath(), "rescue-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string image = Path.Combine(root, "pe.7z");
            File.WriteAllBytes(image, Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            string md5;
            using (var h = System.Security.Cryptography.MD5.Create())
            using (var s = File.OpenRead(image))
            {
                md5 = string.Concat(h.ComputeHash(s).Select(b => b.ToString("x2")));
            }
            string config = Path.Combine(root, "site.json");
            File.WriteAllText(config, "{\"FendaToDownloadConfig\":{\"Version\":\"1\",\"DownloadUrl\":\"" + new Uri(image).AbsoluteUri + "\",\"FileName\":\"pe.7z\",\"FileMD5\":\"" + md5.ToUpperInvariant() + "\"}}");
            // The address setting: Configures/AppConfig.ini beside the client, [AppConfig] PEDownloadUrl.
            string configures = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configures");
            Directory.CreateDirectory(configures);
            File.WriteAllText(Path.Combine(configures, "AppConfig.ini"), "[AppConfig]\r\nPEDownloadUrl=" + new Uri(config).AbsoluteUri + "\r\n");
            string url = AppConfig.GetInstance().GetLastSetting();
            Assert.Equal(new Uri(config).AbsoluteUri, url);

            string folder = Path.Combine(root, "download");
            var first = Download(url, folder, Path.GetFileName(url), new Dictionary<string, object> { ["k"] = null });
            Assert.Null(first.Error);
            var client = SingleDownloadClient.Instance;
            var site = SerializableHelper.DerializeJson<SitePEConfig>(File.ReadAllText(client.FilePath));
            PEDownLoadConfig pe = site.FendaToDownloadConfig;

            var state = new Dictionary<string, object> { ["k"] = pe.FileMD5 };
            var second = Download(pe.DownloadUrl, client.Folder, "pe_1.7z", state);
            Assert.Null(second.Error);
            Assert.Same(state, second.UserState);
            Assert.True(SystemInfo.ComputeFileMd5(client.FilePath).Equals((string)state["k"], StringComparison.OrdinalIgnoreCase));

            // A missing source completes with an error, which RescueUsbViewModel turns into its failed result.
            var missing = Download(new Uri(Path.Combine(root, "gone.7z")).AbsoluteUri, folder, "gone.7z", state);
            Assert.NotNull(missing.Error);
            Assert.False(missing.Cancelled);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        [Fact]
        public void FormatThenBurn_ReachTheEngineInOrder_ThroughPipeClient()
        {
            var pipe = PipeClient.GetInstance();
            EngineFixture.InstallLauncher(pipe.ServiceExecutablePath());
            Environment.SetEnvironmentVariable("BASELIB_STANDIN_IDLE", "1");

            var log = new StringWriter();
            TextWriter oldError = Console.Error;
            Console.SetError(TextWriter.Synchronized(log));
            var host = new EngineHost(new EngineOptions { DiskRequestPipe = pipe.RequestPipeName(), DiskResponsePipe = pipe.ResponsePipeName() });
            host.Start();
            try
            {
                pipe.LoadBaseLibrary();
                for (int i = 0; i < 100 && !pipe.IsServiceRunning(); i++) Thread.Sleep(100);
                var disk = new DiskInfo { Device_id = "usb-1", Index = 1 };

                var format = pipe.FormatDisk(new FormatMsg { Disk_info_old = disk, Is_quick = true });
                Assert.True(format.Wait(20000));
                Assert.Equal(ErrorCode.None, format.Result.Error_code);
                var burn = pipe.StartBurn(new StartBurnMsg { Device_num = disk.Index, Image_path = "pe.7z" });
                Assert.True(burn.Wait(20000));
                Assert.Equal(ErrorCode.None, burn.Result.Error_code);

                var steps = log.ToString().Split('\n').Where(l => l.Contains("disk request cmd=")).ToList();
                Assert.Equal(2, steps.Count);
                Assert.Contains("cmd=3 ", steps[0]);
                Assert.Contains("cmd=40 ", steps[1]);
            }
            finally
            {
                Console.SetError(oldError);
                pipe.Dispose();
                host.Dispose();
            }
        }
    }
}
