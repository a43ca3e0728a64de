// The client's own pipe clients (SharedMemoryPipeClient, BackUpPipeClient) against the engine
// stand-in (stubs/Engine). Under Mono named shared memory and named events are seen inside one process
// only, so the stand-in's EngineHost serves in this process under the names the client computes, while the
// client starts the launcher at its own engine path (idle, BASELIB_STANDIN_IDLE=1) and finds it by name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using EngineStandIn;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Common;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using Xunit;

namespace ClientTests
{
    /// <summary>
    /// Puts the launcher where the client looks for its engine, hosts the stand-in under the client's own
    /// names and collects the records the client's receiver hands to the Messenger.
    /// </summary>
    public sealed class EngineFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));
        public readonly BlockingCollection<BaseLibCommunicationInfo<string>> Records = new BlockingCollection<BaseLibCommunicationInfo<string>>();
        public EngineHost Host;
        private readonly object recipient = new object();

        public SharedMemoryPipeClient Client => SharedMemoryPipeClient.GetInstance();

        public EngineFixture()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("BASELIB_STANDIN_IDLE", "1");
            InstallLauncher();
            Messenger.Default.Register<BaseLibCommunicationInfo<string>>(recipient, BackupScenario.BackUpAndRestore, info => Records.Add(info), true);
            StartHost();
        }

        /// <summary>Launcher script at the client's own exe path, stand-in build in engine/ beside it.</summary>
        public void InstallLauncher()
        {
            InstallLauncher(Client.ServiceExecutablePath());
        }

        /// <summary>The same for any pipe client's engine path.</summary>
        public static void InstallLauncher(string exe)
        {
            string dir = Path.GetDirectoryName(exe);
            string engineDir = Path.Combine(dir, "engine");
            Directory.CreateDirectory(engineDir);
            string built = Path.GetDirectoryName(typeof(EngineHost).Assembly.Location);
            // Same file name as the launcher: Mono names the process after the loaded module that matches it.
            File.Copy(Path.Combine(built, "BaseLib.exe"), Path.Combine(engineDir, Path.GetFileName(exe)), true);
            File.Copy(Path.Combine(built, "Newtonsoft.Json.dll"), Path.Combine(engineDir, "Newtonsoft.Json.dll"), true);
            File.Copy(Path.Combine(built, "BaseLib.launcher.sh"), exe, true);
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + exe + "\"") { UseShellExecute = false }).WaitForExit();
        }

        public void RemoveLauncher()
        {
            File.Delete(Client.ServiceExecutablePath());
        }

        /// <summary>The names exactly as SharedMemoryPipeClient builds them.</summary>
        public void StartHost(int stepMs = 100)
        {
            int pid = NativeMethods.CurrentProcessId;
            Host = new EngineHost(new EngineOptions
            {
                RequestPipe = Client.RequestPipeName(),
                ResponsePipe = Client.ResponsePipeName(),
                MapName = string.Format(Constant.File_Name_Dcbu, pid),
                RecordEvent = string.Format(Constant.File_WriteReady_Bcbu, pid),
                FreeEvent = string.Format(Constant.File_ReadReady_Dcbu, pid),
                StepMilliseconds = stepMs,
            });
            Host.Start();
            WaitForEngine();
        }

        /// <summary>
        /// Under Mono the launcher is listed by name only once mono has loaded the stand-in, a moment
        /// after the client's own check: the first send starts it, then this waits until it is seen.
        /// </summary>
        public void WaitForEngine()
        {
            if (!Client.IsServiceRunning())
            {
                Client.SendSucceeded(new BaseLibCommunicationSendInfo<string> { Module_id = BackupScenario.BackUpAndRestore });
            }
            for (int i = 0; i < 100 && !Client.IsServiceRunning(); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void RestartHost(int stepMs)
        {
            Client.Dispose();
            Host.Dispose();
            StartHost(stepMs);
        }

        /// <summary>Next record for a request command, skipping others; fails after the timeout.</summary>
        public BaseLibCommunicationInfo<string> Next(int requestCmd, Func<BaseLibCommunicationInfo<string>, bool> match = null, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                if (Records.TryTake(out var r, 200) && r.Request_cmd == requestCmd && (match == null || match(r)))
                {
                    return r;
                }
            }
            throw new TimeoutException($"no record for request_cmd {requestCmd}");
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(recipient);
            Client.Dispose();
            Host?.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("engine", DisableParallelization = true)]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture> { }

    [Collection("engine")]
    public sealed class EngineTransportTests
    {
        private readonly EngineFixture f;

        public EngineTransportTests(EngineFixture fixture)
        {
            f = fixture;
            while (f.Records.TryTake(out _)) { }
        }

        private static BaseLibCommunicationSendInfo<T> Envelope<T>(int requestCmd, ControlCommand control, T data)
        {
            return new BaseLibCommunicationSendInfo<T>
            {
                Request_cmd = requestCmd,
                Control_cmd = control,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
                Data_size = System.Text.Encoding.UTF8.GetByteCount(SerializableHelper.SerializeJsonCaseName(data)),
                Data = data,
            };
        }

        [Fact]
        public void FileBackup_ProgressAndFinishParseIntoClientModels_AndFilesArriveUnderTarget()
        {
            string src = Path.Combine(f.Root, "fb-src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "bravo!");
            string target = Path.Combine(f.Root, "fb-target", "task.bak");
            string guid = Guid.NewGuid().ToString();

            var request = Envelope(4, ControlCommand.Start, new FileBackUpPipeMsgSendInfo
            {
                Backup_guid = guid,
                Session_guid = Guid.NewGuid().ToString(),
                Backup_file_paths = new List<string> { target },
                Source_paths = new List<List<string>> { new List<string> { src } },
                Selected_source_paths = new List<string>(),
                Compression_level = 4,
                Use_multi_thread = true,
            });

            BaseLibCommunicationReceiveInfo reply = f.Client.SendMessage(request);

            Assert.NotNull(reply);
            Assert.Equal(ErrorCode.None, reply.Error_code);
            Assert.Equal(4, reply.Request_cmd);

            var progress = f.Next(4, r => r.Status == ExecutionStage.Excuting);
            Assert.Equal(BackupScenario.BackUpAndRestore, progress.Module_id);
            var progressInfo = progress.Data.DerializeJson<FileBackUpPipeProgressReceiveInfo>();
            Assert.Equal(11, progressInfo.Total_backup_size);
            Assert.True(progressInfo.Current_backup_size > 0);

            var finish = f.Next(4, r => r.Status == ExecutionStage.Finish);
            Assert.Equal(ErrorCode.None, finish.Error_code);
            var receipt = finish.Data.DerializeJson<FileBackUpPipeFailReceiveInfo>();
            Assert.Equal(2, receipt.Total_files_count);
            Assert.Equal(0, receipt.Failed_files_count);

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "fb-src", "a.txt")));
            Assert.Equal("bravo!", File.ReadAllText(Path.Combine(target, "fb-src", "sub", "b.txt")));
        }

        [Fact]
        public void FileBackup_MissingSource_FailureReceiptNamesIt()
        {
            string src = Path.Combine(f.Root, "fr-src");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "ok.txt"), "ok");
            string missing = Path.Combine(f.Root, "not-there.txt");
            var request = Envelope(4, ControlCommand.Start, new FileBackUpPipeMsgSendInfo
            {
                Backup_guid = Guid.NewGuid().ToString(),
                Backup_file_paths = new List<string> { Path.Combine(f.Root, "fr-target") },
                Source_paths = new List<List<string>> { new List<string> { src, missing } },
            });

            Assert.True(f.Client.SendSucceeded(request));

            var finish = f.Next(4, r => r.Status == ExecutionStage.Finish);
            Assert.Equal(ErrorCode.FileBackUp_Fail, finish.Error_code);
            var receipt = finish.Data.DerializeJson<FileBackUpPipeFailReceiveInfo>();
            Assert.Equal(1, receipt.Failed_files_count);
            Assert.Contains(missing, receipt.Failed_file_paths);
        }

        [Fact]
        public void FileBackup_RefusedRequest_SendSucceededIsFalse()
        {
            // No backup guid and no sources: the engine refuses with ERROR_PARA, so the send counts as failed.
            var request = Envelope(4, ControlCommand.Start, new FileBackUpPipeMsgSendInfo());

            BaseLibCommunicationReceiveInfo reply = f.Client.SendMessage(request);

            Assert.NotNull(reply);
            Assert.Equal(ErrorCode.ERROR_PARA, reply.Error_code);
            Assert.False(f.Client.SendSucceeded(request));
        }

        [Fact]
        public void DiskBackup_ThroughBackUpPipeClient_ReportsStepsAndFinish()
        {
            string image = Path.Combine(f.Root, "disk", "sys.img");
            string guid = Guid.NewGuid().ToString();
            var disk = new DiskInfo
            {
                Device_id = @"\\.\PhysicalDrive0",
                Name = "disk 0",
                Total_size = 1000L * 1024 * 1024,
                Sector_size = 512,
                Dpt_type = PartitionTableType.GPT,
                Partitions = new ObservableCollection<PartitionInfo>
                {
                    // BackUpPipeClient keeps readable NTFS/exFAT partitions that are not unlocked BitLocker.
                    new PartitionInfo
                    {
                        Device_id = @"\\?\Volume{0}", Mount_point = "D:", Name = "data", System_type = FileSystemType.NTFS,
                        Bitlocker_status = BitLockerStatus.None, Can_read = true, Disk_offset = 1048576,
                        Total_size = 500.0 * 1024 * 1024, Used_size = 200.0 * 1024 * 1024,
                    },
                },
            };

            Assert.True(new BackUpPipeClient().SendDiskBackUpRequest(disk, image, Guid.NewGuid().ToString(), guid));

            var progress = f.Next(9, r => r.Status == ExecutionStage.Excuting);
            var step = progress.Data.DerializeJson<DiskBackUpProgressReceiveInfo>();
            Assert.Equal(guid, step.Backup_guid);
            Assert.Equal(200L * 1024 * 1024, step.Total_backup_size);

            var finish = f.Next(9, r => r.Status == ExecutionStage.Finish);
            Assert.Equal(ErrorCode.None, finish.Error_code);
            Assert.Equal(guid, finish.Data.DerializeJson<DiskBackUpPipeFailReceiveInfo>().Backup_guid);
            Assert.True(File.Exists(image)); // the stand-in's layout description, read back by the previews
        }

        [Fact]
        public void DiskBackup_PauseContinueStop_ThroughBackUpPipeClient()
        {
            f.RestartHost(stepMs: 400);
            string guid = Guid.NewGuid().ToString();
            var request = Envelope(1, ControlCommand.Start, new DiskBackUpPipeMsgSendInfo
            {
                Backup_guid = guid,
                Backup_type = BackupType.Disk,
                Backup_file_path = Path.Combine(f.Root, "pause", "disk.img"),
                Disk_infos = new List<BackDiskInfo>
                {
                    new BackDiskInfo
                    {
                        Disk_path = @"\\.\PhysicalDrive1",
                        Part_infos = new List<BackPartitionInfo> { new BackPartitionInfo { Letter = "E", Offset = 1048576, Used_size = 4000, Total_size = 8000 } },
                    },
                },
            });
            Assert.True(f.Client.SendSucceeded(request));
            f.Next(1, r => r.Status == ExecutionStage.Excuting && r.Data_type == (int)PipeMessageType.Notification);

            var pipe = new BackUpPipeClient();
            Assert.True(pipe.SendPauseRequest(guid));
            f.Next(1, r => r.Data_type == (int)PipeMessageType.Pause_or_continue);
            Assert.True(pipe.SendContinueRequest(guid));
            f.Next(1, r => r.Data_type == (int)PipeMessageType.Continue);
            Assert.True(pipe.SendStopRequest(guid));

            var finish = f.Next(1, r => r.Status == ExecutionStage.Finish);
            Assert.Equal(ErrorCode.Stop, finish.Error_code);
            Assert.False(pipe.SendStopRequest(guid)); // no such job any more: refused
            f.RestartHost(stepMs: 100);
        }

        [Fact]
        public void DiskBackup_StopMessageTrigger4UnderPause_EndsStoppedNotPaused()
        {
            string guid = Guid.NewGuid().ToString();
            Assert.True(f.Client.SendSucceeded(Envelope(1, ControlCommand.Start, new DiskBackUpPipeMsgSendInfo
            {
                Backup_guid = guid,
                Backup_file_path = Path.Combine(f.Root, "stop", "disk.img"),
                Disk_infos = new List<BackDiskInfo>
                {
                    new BackDiskInfo { Disk_path = "disk-1", Part_infos = Enumerable.Range(1, 5).Select(i => new BackPartitionInfo { Offset = i * 1048576L, Used_size = 4000 }).ToList() },
                },
            })));
            f.Next(1, r => r.Data_type == (int)PipeMessageType.Notification);

            // As CancelBackupTask sends it: Control_cmd Pause with Trigger_control 4.
            Assert.True(f.Client.SendSucceeded(Envelope(1, ControlCommand.Pause, new StopMessage { Backup_guid = guid, Trigger_control = 4 })));

            var end = f.Next(1, r => r.Data_type != (int)PipeMessageType.Notification);
            Assert.Equal((int)PipeMessageType.Exception, end.Data_type);
            Assert.Equal(ErrorCode.Stop, end.Error_code);
            Assert.Equal(guid, end.Data.DerializeJson<DiskBackUpPipeFailReceiveInfo>().Backup_guid);
        }

        [Fact]
        public void DiskList_ThroughPipeClient_OneSystemDiskWithItsSystemPartition_SupportedForBackup()
        {
            var pipe = PipeClient.GetInstance();
            EngineFixture.InstallLauncher(pipe.ServiceExecutablePath());
            var host = new EngineHost(new EngineOptions { DiskRequestPipe = pipe.RequestPipeName(), DiskResponsePipe = pipe.ResponsePipeName() });
            host.Start();
            try
            {
                pipe.LoadBaseLibrary();
                for (int i = 0; i < 100 && !pipe.IsServiceRunning(); i++) Thread.Sleep(100);
                Assert.True(pipe.LoadDisksAsync().Result);

                DiskInfo system = Assert.Single(pipe.CloneDisks(), d => d.Is_system_disk);
                PartitionInfo part = Assert.Single(system.Partitions, p => p.Is_system_partition);
                Assert.True(DiskServerHelper.IsSupportedSystem(part.Dpt_type, part.Dpt_fs, part.Disk_size, part.Free_size));
            }
            finally
            {
                pipe.Dispose();
                host.Dispose();
            }
        }

        [Fact]
        public void FilePreview_And_FileRestore_RoundTrip()
        {
            string src = Path.Combine(f.Root, "pr-src");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "note.txt"), "note");
            string target = Path.Combine(f.Root, "pr-target");
            Assert.True(f.Client.SendSucceeded(Envelope(4, ControlCommand.Start, new FileBackUpPipeMsgSendInfo
            {
                Backup_guid = Guid.NewGuid().ToString(),
                Backup_file_paths = new List<string> { target },
                Source_paths = new List<List<string>> { new List<string> { src } },
            })));
            f.Next(4, r => r.Status == ExecutionStage.Finish);

            Assert.True(f.Client.SendSucceeded(Envelope((int)RequestCommand.FilePreview, ControlCommand.Start,
                new FilePreviewPipeMsgSendInfo { Backup_file_path = target, Query_dir = "pr-src", Recursive = false })));
            var preview = f.Next((int)RequestCommand.FilePreview).Data.DerializeJson<FilePreviewPipeMsgReceiveInfo>();
            Assert.Equal("note.txt", preview.Childrens.Files.Single().Name);

            string restoreDir = Path.Combine(f.Root, "restored");
            Assert.True(f.Client.SendSucceeded(Envelope((int)RequestCommand.FileRestore, ControlCommand.Start, new FileRestorePipeMsgSendInfo
            {
                Task_id = Guid.NewGuid().ToString(),
                Backup_file_path = target,
                Source_paths = new List<string> { Path.Combine("pr-src", "note.txt") },
                Restore_dir = restoreDir,
            })));
            var done = f.Next(6, r => r.Status == ExecutionStage.Finish);
            Assert.Equal(ErrorCode.None, done.Error_code);
            Assert.Equal("finished", done.Data.DerializeJson<FileRestoreOperationResultReceiveInfo>().State);
            Assert.Equal("note", File.ReadAllText(Path.Combine(restoreDir, "pr-src", "note.txt")));
        }

        [Fact]
        public void EngineNotRunning_SendMessageIsNull_SendSucceededIsFalse()
        {
            f.Client.Dispose();     // kills the engine process the client started
            f.RemoveLauncher();     // StartService: "执行命令不存在"
            try
            {
                var request = Envelope(4, ControlCommand.Start, new FileBackUpPipeMsgSendInfo { Backup_guid = "x" });
                Assert.Null(f.Client.SendMessage(request));
                Assert.False(f.Client.SendSucceeded(request));
                Assert.False(f.Client.IsServiceRunning());
            }
            finally
            {
                f.InstallLauncher();
                f.WaitForEngine();
            }
        }
    }
}
