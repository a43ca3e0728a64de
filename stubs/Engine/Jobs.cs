// Stand-in for the backup engine BaseLib.exe: checks each request the client sends, answers on the
// response pipe, and runs the job, reporting progress and the result as records. Numbers are the
// client's own: Request_cmd as the client's senders and handlers use it, Control_cmd as
// ControlAction2, Status as ExecutionStage, Error_code as Models.Enums.ErrorCode.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EngineStandIn
{
    public sealed class Jobs
    {
        // Request_cmd
        public const int DiskBackup = 1, DiskPreview = 2, DiskRestore = 3, FileBackup = 4, FilePreview = 5,
            FileRestore = 6, FileRestore2 = 7, SystemBackup = 9, SystemPreview = 10, SystemRestore = 11, TypePreview = 20;
        // Control_cmd (ControlAction2 / ControlCommand); TaskControl carries the action in data.trigger_control,
        // and a trigger_control of Stop in the data stops the job whatever the control_cmd (the client's
        // CancelBackupTask sends it under Pause)
        public const int Start = 1, Pause = 2, Continue = 3, Stop = 4, TaskControl = 5;
        // Status (ExecutionStage)
        public const int Executing = 1, Finish = 2;
        // Data_type of the records this stand-in writes
        public const int TypeStarted = 1, TypeProgress = 2, TypePaused = 3, TypeContinued = 4, TypeResult = 8;
        // Error_code (Models.Enums.ErrorCode)
        public const int None = 0, ErrStop = 2, ErrPara = 3, InvalidCmd = 1002, RestoreFileFail = 2703,
            PreviewFileFail = 2707, FileBackupFail = 2801, RestoreTaskIdDuplicate = 2808, RestoreTaskNotFound = 2809,
            InvalidBackupFile = 2900;

        private const string ImageMarker = "baselib-standin-image";

        private readonly RecordChannel records;
        private readonly int stepMs;
        private readonly ConcurrentDictionary<string, Job> running = new ConcurrentDictionary<string, Job>(StringComparer.OrdinalIgnoreCase);

        public Jobs(RecordChannel records, int stepMs)
        {
            this.records = records;
            this.stepMs = stepMs;
        }

        private sealed class Job
        {
            public string Key;
            public int Module;
            public int Cmd;
            public readonly ManualResetEventSlim Go = new ManualResetEventSlim(true);
            public volatile bool Stopped;

            /// <summary>Waits one step and while paused; false once stopped.</summary>
            public bool Step(int ms)
            {
                if (ms > 0) Thread.Sleep(ms);
                Go.Wait();
                return !Stopped;
            }
        }

        public void StopAll()
        {
            foreach (var job in running.Values)
            {
                job.Stopped = true;
                job.Go.Set();
            }
        }

        #region BaseLib requests (SharedMemoryPipeClient / PipeClient2)

        /// <summary>Returns the BaseLibCommunicationReceiveInfo JSON for the response pipe.</summary>
        public string HandleBaseLibRequest(string json)
        {
            int module = 1008, cmd = 0, error;
            try
            {
                JObject request = JObject.Parse(json);
                module = Int(request, "module_id", 1008);
                cmd = Int(request, "request_cmd", 0);
                int control = Int(request, "control_cmd", 0);
                JToken data = Get(request, "data");
                Log.Info($"request module={module} cmd={cmd} control={control} data={data?.ToString(Formatting.None)}");
                error = Dispatch(module, cmd, control, data as JObject, data);
            }
            catch (Exception ex)
            {
                Log.Error("bad request: " + ex.Message);
                error = ErrPara;
            }
            return new JObject { ["module_id"] = module, ["request_cmd"] = cmd, ["error_code"] = error }.ToString(Formatting.None);
        }

        private int Dispatch(int module, int cmd, int control, JObject data, JToken raw)
        {
            int trigger = Int(data, "trigger_control", 0);
            if ((control == TaskControl && data != null) || trigger == Stop)
            {
                control = trigger;
            }
            if (control == Pause || control == Continue || control == Stop)
            {
                return Control(module, cmd, control, data);
            }
            if (data == null)
            {
                // No payload: a liveness or count request. There is nothing to check or run.
                return raw == null || raw.Type == JTokenType.String || raw.Type == JTokenType.Null ? None : ErrPara;
            }
            switch (cmd)
            {
                case DiskBackup:
                case SystemBackup:
                    return StartDiskBackup(module, cmd, data);
                case FileBackup:
                    return StartFileBackup(module, cmd, data);
                case FilePreview:
                    return StartFilePreview(module, cmd, data);
                case FileRestore:
                case FileRestore2:
                    return StartFileRestore(module, cmd, data);
                case DiskRestore:
                case SystemRestore:
                    return StartDiskRestore(module, cmd, data);
                case DiskPreview:
                    // 2 is the disk preview in the senders; RequestCommand also names 2 SystemBackup,
                    // so a backup payload sent as 2 is run as a backup.
                    return Get(data, "disk_infos") != null && Get(data, "backup_guid") != null
                        ? StartDiskBackup(module, cmd, data)
                        : StartDiskPreview(module, cmd, data);
                case SystemPreview:
                    return StartDiskPreview(module, cmd, data);
                case TypePreview:
                    return StartTypePreview(module, cmd, data);
                default:
                    return InvalidCmd;
            }
        }

        /// <summary>
        /// Pause, continue or stop: the job is found by the backup guid or task id in the payload
        /// (StopMessage, TaskRef), else by its request command.
        /// </summary>
        private int Control(int module, int cmd, int control, JObject data)
        {
            string key = Str(data, "backup_guid") ?? Str(data, "task_id") ?? Str(data, "taskid");
            Job job = null;
            if (key != null)
            {
                running.TryGetValue(key, out job);
            }
            else
            {
                job = running.Values.FirstOrDefault(j => j.Cmd == cmd || (cmd == DiskRestore && j.Cmd == SystemRestore));
            }
            if (job == null)
            {
                return cmd == FileRestore || cmd == FileRestore2 ? RestoreTaskNotFound : ErrPara;
            }
            var ack = new JObject { [job.Cmd == FileRestore || job.Cmd == FileRestore2 ? "task_id" : "backup_guid"] = job.Key };
            switch (control)
            {
                case Pause:
                    job.Go.Reset();
                    Post(job.Module, job.Cmd, Executing, None, TypePaused, ack);
                    break;
                case Continue:
                    job.Go.Set();
                    Post(job.Module, job.Cmd, Executing, None, TypeContinued, ack);
                    break;
                default:
                    job.Stopped = true;
                    job.Go.Set();
                    break;
            }
            return None;
        }

        private bool TryRegister(string key, int module, int cmd, out Job job)
        {
            job = new Job { Key = key, Module = module, Cmd = cmd };
            return running.TryAdd(key, job);
        }

        private void Run(Job job, Action body)
        {
            new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    Log.Error($"job {job.Key}: {ex}");
                }
                finally
                {
                    running.TryRemove(job.Key, out _);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Copies each source file to its target one step at a time, reporting the bytes done after
        /// each file; a file that fails is added to failed. False when the job was stopped.
        /// </summary>
        private static bool CopyFiles(Job job, int stepMs, List<KeyValuePair<string, string>> copies, List<string> failed, Action<long, long> progress)
        {
            long total = copies.Sum(c => new FileInfo(c.Key).Length);
            long done = 0;
            foreach (var copy in copies)
            {
                if (!job.Step(stepMs))
                {
                    return false;
                }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(copy.Value));
                    File.Copy(copy.Key, copy.Value, true);
                    done += new FileInfo(copy.Key).Length;
                }
                catch (Exception ex)
                {
                    Log.Error($"copy {copy.Key}: {ex.Message}");
                    failed.Add(copy.Key);
                }
                progress(done, total);
            }
            return true;
        }

        /// <summary>Previews answer on the pipe first and send their single record just after.</summary>
        private void Later(Action post)
        {
            new Thread(() =>
            {
                Thread.Sleep(20);
                post();
            }) { IsBackground = true }.Start();
        }

        private void Post(int module, int cmd, int status, int error, int dataType, JToken data)
        {
            var record = new Record
            {
                ModuleId = module,
                RequestCmd = cmd,
                Status = status,
                ErrorCode = error,
                DataType = dataType,
                Data = data?.ToString(Formatting.None) ?? string.Empty,
            };
            if (records != null) records.Post(record);
            else Log.Info("record (no shared memory) " + record);
        }

        #endregion

        #region File backup, preview, restore (real file work)

        /// <summary>
        /// FileBackUpPipeMsgSendInfo / FileBackUpPipeWireSendInfo: the files named in source_paths
        /// (group i goes to backup_file_paths[i], the last target taking any extra groups), cut to
        /// selected_source_paths when that list is given, are copied under the target directory,
        /// each source keeping its own name and inner layout.
        /// </summary>
        private int StartFileBackup(int module, int cmd, JObject data)
        {
            string guid = Str(data, "backup_guid");
            List<string> targets = Strings(Get(data, "backup_file_paths"));
            var groups = (Get(data, "source_paths") as JArray)?.Select(Strings).ToList() ?? new List<List<string>>();
            List<string> selected = Strings(Get(data, "selected_source_paths"));
            if (string.IsNullOrWhiteSpace(guid) || targets.Count == 0 || groups.Sum(g => g.Count) == 0)
            {
                return ErrPara;
            }
            if (targets.Any(t => File.Exists(Native(t))))
            {
                return FileBackupFail;
            }
            if (!TryRegister(guid, module, cmd, out Job job))
            {
                return ErrPara;
            }
            var copies = new List<KeyValuePair<string, string>>();
            var failed = new List<string>();
            for (int i = 0; i < groups.Count; i++)
            {
                string target = targets[Math.Min(i, targets.Count - 1)];
                foreach (string source in groups[i])
                {
                    string full = Native(source);
                    if (File.Exists(full))
                    {
                        copies.Add(new KeyValuePair<string, string>(full, Path.Combine(Native(target), Path.GetFileName(full))));
                    }
                    else if (Directory.Exists(full))
                    {
                        string name = Path.GetFileName(full.TrimEnd(Path.DirectorySeparatorChar));
                        foreach (string file in Directory.GetFiles(full, "*", SearchOption.AllDirectories))
                        {
                            copies.Add(new KeyValuePair<string, string>(file, Path.Combine(Native(target), name, file.Substring(full.TrimEnd(Path.DirectorySeparatorChar).Length + 1))));
                        }
                    }
                    else
                    {
                        failed.Add(source);
                    }
                }
            }
            if (selected.Count > 0)
            {
                var chosen = selected.Select(Native).ToList();
                copies = copies.Where(c => chosen.Any(s => IsUnder(c.Key, s))).ToList();
                failed = failed.Where(f => chosen.Any(s => IsUnder(Native(f), s))).ToList();
            }
            Run(job, () =>
            {
                bool stopped = !CopyFiles(job, stepMs, copies, failed, (done, total) => Post(module, cmd, Executing, None, TypeProgress, new JObject
                {
                    ["backup_guid"] = guid,
                    ["current_backup_size"] = done,
                    ["total_backup_size"] = total,
                }));
                int error = stopped ? ErrStop : failed.Count > 0 ? FileBackupFail : None;
                Post(module, cmd, Finish, error, TypeResult, new JObject
                {
                    ["backup_guid"] = guid,
                    ["total_files_count"] = copies.Count + failed.Count(f => !copies.Any(c => c.Key == f)),
                    ["failed_files_count"] = failed.Count,
                    ["failed_file_paths"] = new JArray(failed),
                });
            });
            return None;
        }

        /// <summary>
        /// FilePreviewPipeMsgSendInfo: lists what the backup target holds under query_dir (empty:
        /// its root) as FilePreviewPipeMsgReceiveInfo; with recursive the files of the whole
        /// subtree are listed.
        /// </summary>
        private int StartFilePreview(int module, int cmd, JObject data)
        {
            string root = Str(data, "backup_file_path");
            if (string.IsNullOrWhiteSpace(root))
            {
                return ErrPara;
            }
            string query = Str(data, "query_dir") ?? string.Empty;
            bool recursive = Get(data, "recursive")?.Type == JTokenType.Boolean ? (bool)Get(data, "recursive") : true;
            string dir = Path.Combine(Native(root), Native(query).TrimStart(Path.DirectorySeparatorChar));
            if (!Directory.Exists(dir))
            {
                Later(() => Post(module, cmd, Finish, PreviewFileFail, TypeResult, new JObject { ["current_path"] = query }));
                return None;
            }
            var dirs = new JArray(Directory.GetDirectories(dir).Select(d => Entry(root, d, Directory.GetFiles(d, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length), Directory.GetLastWriteTimeUtc(d))));
            var files = new JArray((recursive ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : Directory.GetFiles(dir))
                .Select(f => Entry(root, f, new FileInfo(f).Length, File.GetLastWriteTimeUtc(f))));
            Later(() => Post(module, cmd, Finish, None, TypeResult, new JObject
            {
                ["current_path"] = query,
                ["childrens"] = new JObject { ["dirs"] = dirs, ["files"] = files },
            }));
            return None;
        }

        private static JObject Entry(string root, string path, long size, DateTime modifiedUtc)
        {
            return new JObject
            {
                ["name"] = Path.GetFileName(path),
                ["size"] = size,
                ["path"] = path.Substring(Native(root).TrimEnd(Path.DirectorySeparatorChar).Length + 1),
                ["last_modified_time"] = new DateTimeOffset(modifiedUtc, TimeSpan.Zero).ToUnixTimeSeconds(),
            };
        }

        /// <summary>
        /// FileRestorePipeMsgSendInfo: copies source_paths (paths inside the backup target, files or
        /// folders) back to restore_dir, keeping their layout. Reports the task id, progress as
        /// FileRestorePipeProgressReceiveInfo and the end as FileRestoreOperationResultReceiveInfo.
        /// </summary>
        private int StartFileRestore(int module, int cmd, JObject data)
        {
            // The client reads file-restore records under request 6 (RestoreViewModel2), whether it asked with 6 or 7.
            cmd = FileRestore;
            string taskId = Str(data, "task_id");
            string root = Str(data, "backup_file_path");
            string restoreDir = Str(data, "restore_dir");
            List<string> sources = Strings(Get(data, "source_paths"));
            if (string.IsNullOrWhiteSpace(taskId) || string.IsNullOrWhiteSpace(root) || string.IsNullOrWhiteSpace(restoreDir) || sources.Count == 0)
            {
                return ErrPara;
            }
            if (!Directory.Exists(Native(root)))
            {
                return RestoreFileFail;
            }
            if (!TryRegister(taskId, module, cmd, out Job job))
            {
                return RestoreTaskIdDuplicate;
            }
            string rootFull = Native(root).TrimEnd(Path.DirectorySeparatorChar);
            var copies = new List<KeyValuePair<string, string>>();
            var failed = new List<string>();
            foreach (string source in sources)
            {
                string inner = Native(source);
                if (inner.StartsWith(rootFull + Path.DirectorySeparatorChar, StringComparison.Ordinal)) inner = inner.Substring(rootFull.Length + 1);
                inner = inner.TrimStart(Path.DirectorySeparatorChar);
                string full = Path.Combine(rootFull, inner);
                if (File.Exists(full))
                {
                    copies.Add(new KeyValuePair<string, string>(full, Path.Combine(Native(restoreDir), inner)));
                }
                else if (Directory.Exists(full))
                {
                    foreach (string file in Directory.GetFiles(full, "*", SearchOption.AllDirectories))
                    {
                        copies.Add(new KeyValuePair<string, string>(file, Path.Combine(Native(restoreDir), file.Substring(rootFull.Length + 1))));
                    }
                }
                else
                {
                    failed.Add(source);
                }
            }
            Run(job, () =>
            {
                Post(module, cmd, Executing, None, TypeStarted, new JObject { ["task_id"] = taskId });
                bool stopped = !CopyFiles(job, stepMs, copies, failed, (done, total) => Post(module, cmd, Executing, None, TypeProgress, new JObject
                {
                    ["task_id"] = taskId,
                    ["current_restore_size"] = done,
                    ["total_restore_size"] = total,
                }));
                int error = stopped ? ErrStop : failed.Count > 0 ? RestoreFileFail : None;
                Post(module, cmd, Finish, error, TypeResult, new JObject
                {
                    ["task_id"] = taskId,
                    ["state"] = stopped ? "stopped" : failed.Count > 0 ? "failed" : "finished",
                    ["error"] = failed.Count > 0 ? "files not restored: " + failed.Count : string.Empty,
                    ["total_files_count"] = copies.Count + failed.Count(f => !copies.Any(c => c.Key == f)),
                    ["failed_files_count"] = failed.Count,
                    ["failed_file_paths"] = new JArray(failed),
                });
            });
            return None;
        }

        #endregion

        #region Disk and partition imaging (steps only, no device)

        /// <summary>
        /// DiskBackUpPipeMsgSendInfo: reports DiskBackUpProgressReceiveInfo over the used size of the
        /// partitions it was given and ends with the receipt (DiskBackUpPipeFailReceiveInfo). No
        /// device is read: the image file is a small description of the layout it was asked for,
        /// with each partition's types from the disk list, which the previews below read back.
        /// </summary>
        private int StartDiskBackup(int module, int cmd, JObject data)
        {
            string guid = Str(data, "backup_guid");
            string imagePath = Str(data, "backup_file_path");
            var disks = Get(data, "disk_infos") as JArray;
            if (string.IsNullOrWhiteSpace(guid) || string.IsNullOrWhiteSpace(imagePath) || disks == null || disks.Count == 0
                || disks.Any(d => string.IsNullOrWhiteSpace(Str(d as JObject, "disk_path"))))
            {
                return ErrPara;
            }
            var parts = disks.SelectMany(d => (Get(d as JObject, "part_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).ToList();
            if (parts.Count == 0)
            {
                return ErrPara;
            }
            if (!TryRegister(guid, module, cmd, out Job job))
            {
                return ErrPara;
            }
            Run(job, () =>
            {
                long total = parts.Sum(p => Math.Max(0, Long(p, "used_size") > 0 ? Long(p, "used_size") : Long(p, "total_size")));
                long done = 0;
                bool stopped = false;
                foreach (JObject part in parts)
                {
                    long size = Math.Max(0, Long(part, "used_size") > 0 ? Long(part, "used_size") : Long(part, "total_size"));
                    Log.Info($"image partition {Str(part, "letter")} offset {Long(part, "offset")} ({size} bytes), sector copy {Get(part, "is_sector_backup")}");
                    for (int step = 1; step <= 4 && !stopped; step++)
                    {
                        if (!job.Step(stepMs))
                        {
                            stopped = true;
                            break;
                        }
                        long partDone = size * step / 4;
                        Post(module, cmd, Executing, None, TypeProgress, new JObject
                        {
                            ["backup_guid"] = guid,
                            ["current_backup_size"] = done + partDone,
                            ["total_backup_size"] = total,
                        });
                    }
                    if (stopped) break;
                    done += size;
                }
                int error = ErrStop;
                if (!stopped)
                {
                    try
                    {
                        string full = Native(imagePath);
                        if (!string.IsNullOrEmpty(Path.GetDirectoryName(full))) Directory.CreateDirectory(Path.GetDirectoryName(full));
                        // The request names no partition types: they come from the disk list, as a device would give them.
                        var live = ListDisks().ToList();
                        foreach (JObject disk in disks.OfType<JObject>())
                        {
                            var source = live.Where(l => Str(l, "Device_id") == Str(disk, "disk_path")).SelectMany(l => l["Partitions"].OfType<JObject>()).ToList();
                            foreach (JObject part in (Get(disk, "part_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                            {
                                JObject match = source.FirstOrDefault(l => Long(l, "Disk_offset") == Long(part, "offset"));
                                if (match == null) continue;
                                part["partition_type"] = match["Partition_type"];
                                part["origin_partition_type"] = match["Origin_partition_type"];
                            }
                        }
                        var image = new JObject
                        {
                            ["format"] = ImageMarker,
                            ["backup_guid"] = guid,
                            ["backup_type"] = Get(data, "backup_type") ?? (cmd == SystemBackup ? 3 : 1),
                            ["backup_attr"] = Get(data, "backup_attr") ?? 0,
                            ["backup_time"] = Get(data, "backup_time") ?? 0,
                            ["disk_infos"] = disks,
                        };
                        File.WriteAllText(full, image.ToString(Formatting.Indented));
                        error = None;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("image file: " + ex.Message);
                        error = cmd == SystemBackup ? 2701 : 2702;
                    }
                }
                Post(module, cmd, Finish, error, TypeResult, new JObject
                {
                    ["backup_guid"] = guid,
                    ["failed_part_letter"] = error == None || error == ErrStop ? null : Str(parts[0], "letter"),
                    ["failed_part_offset"] = error == None || error == ErrStop ? 0 : Long(parts[0], "offset"),
                });
            });
            return None;
        }

        /// <summary>
        /// DiskRestorePipeMsgSendInfo: reports DiskRestorePipeProgressReceiveInfo for each partition
        /// it is asked to restore (sizes from the image description) and then the result. No device
        /// is written.
        /// </summary>
        private int StartDiskRestore(int module, int cmd, JObject data)
        {
            string imagePath = Str(data, "backup_file_path");
            var disks = Get(data, "disk_infos") as JArray;
            if (string.IsNullOrWhiteSpace(imagePath) || disks == null || disks.Count == 0
                || disks.Any(d => string.IsNullOrWhiteSpace(Str(d as JObject, "target_disk_path"))))
            {
                return ErrPara;
            }
            JObject image = ReadImage(imagePath);
            if (image == null)
            {
                return InvalidBackupFile;
            }
            var imageParts = (Get(image, "disk_infos") as JArray)?.SelectMany(d => (Get(d as JObject, "part_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).ToList() ?? new List<JObject>();
            var parts = disks.SelectMany(d => (Get(d as JObject, "part_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).ToList();
            if (parts.Count == 0)
            {
                return ErrPara;
            }
            string key = "restore:" + Native(imagePath);
            if (!TryRegister(key, module, cmd, out Job job))
            {
                return ErrPara;
            }
            Run(job, () =>
            {
                long SizeOf(JObject p)
                {
                    JObject match = imageParts.FirstOrDefault(ip => Long(ip, "offset") == Long(p, "source_part_offset"));
                    return match == null ? 0 : Math.Max(0, Long(match, "used_size"));
                }
                long total = parts.Sum(SizeOf);
                long done = 0;
                bool stopped = false;
                foreach (JObject part in parts)
                {
                    long size = SizeOf(part);
                    Log.Info($"restore partition {Str(part, "source_letter")} -> {Str(part, "target_letter")} at {Long(part, "target_part_offset")} ({size} bytes)");
                    for (int step = 1; step <= 4; step++)
                    {
                        if (!job.Step(stepMs))
                        {
                            stopped = true;
                            break;
                        }
                        Post(module, cmd, Executing, None, TypeProgress, new JObject
                        {
                            ["restore_size"] = done + size * step / 4,
                            ["restore_total_size"] = total,
                            ["source_volume_name"] = Str(part, "source_volume_name") ?? string.Empty,
                            ["source_letter"] = Str(part, "source_letter") ?? string.Empty,
                        });
                    }
                    if (stopped) break;
                    done += size;
                }
                Post(module, cmd, Finish, stopped ? ErrStop : None, TypeResult, new JObject
                {
                    ["restore_size"] = done,
                    ["restore_total_size"] = total,
                });
            });
            return None;
        }

        /// <summary>DiskPreviewPipeMsgSendInfo: DiskPreviewPipeMsgReceiveInfo read from the image.</summary>
        private int StartDiskPreview(int module, int cmd, JObject data)
        {
            string imagePath = Str(data, "backup_file_path");
            if (string.IsNullOrWhiteSpace(imagePath))
            {
                return ErrPara;
            }
            JObject image = ReadImage(imagePath);
            if (image == null)
            {
                Later(() => Post(module, cmd, Finish, InvalidBackupFile, TypeResult, null));
                return None;
            }
            var disks = new JArray();
            foreach (JObject disk in (Get(image, "disk_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                // The client's DiskHashCalculator form over the source disk the image recorded.
                string id = string.Join("|", Long(disk, "sector_size"), Long(disk, "total_bytes"), Long(disk, "dpt_type"), Str(disk, "disk_name"),
                    Str(disk, "vendor"), Str(disk, "serial_number"), Str(disk, "model"), Str(disk, "uuid"));
                string md5;
                using (var hash = MD5.Create())
                {
                    md5 = string.Concat(hash.ComputeHash(Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
                }
                disks.Add(new JObject
                {
                    ["dpt_type"] = Get(disk, "dpt_type") ?? 0,
                    ["disk_size"] = Long(disk, "total_bytes"),
                    ["disk_name"] = Str(disk, "disk_name"),
                    ["disk_md5"] = md5,
                    ["parts"] = new JArray(((Get(disk, "part_infos") as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>()).Select(p => new JObject
                    {
                        ["drive_letter"] = Str(p, "letter"),
                        ["part_offset"] = Long(p, "offset"),
                        ["used_size"] = Long(p, "used_size"),
                        ["part_size"] = Long(p, "total_size"),
                        ["part_name"] = Str(p, "volume_name"),
                        ["windows_version"] = Str(p, "windows_version"),
                        ["filesys_type"] = Get(p, "filesys_type") ?? 0,
                        ["partition_type"] = Get(p, "partition_type") ?? 0,
                        ["origin_partition_type"] = Get(p, "origin_partition_type") ?? 0,
                        ["boot_type"] = Get(p, "boot_type") ?? 0,
                        ["bitlocker_status"] = Long(p, "bitlocker_status") != 0,
                    })),
                });
            }
            Later(() => Post(module, cmd, Finish, None, TypeResult, new JObject { ["disks"] = disks }));
            return None;
        }

        /// <summary>BackupFileTypePreviewSendInfo: BackupFileTypePreviewReceiveInfo of an image or a file backup folder.</summary>
        private int StartTypePreview(int module, int cmd, JObject data)
        {
            string path = Str(data, "backup_file_path");
            if (string.IsNullOrWhiteSpace(path))
            {
                return ErrPara;
            }
            JObject image = ReadImage(path);
            if (image != null)
            {
                Later(() => Post(module, cmd, Finish, None, TypeResult, new JObject
                {
                    ["backup_version"] = 1,
                    ["backup_guid"] = Str(image, "backup_guid"),
                    ["backup_type"] = Get(image, "backup_type"),
                    ["backup_attr"] = Get(image, "backup_attr"),
                    ["backup_time"] = Get(image, "backup_time"),
                }));
            }
            else if (Directory.Exists(Native(path)))
            {
                Later(() => Post(module, cmd, Finish, None, TypeResult, new JObject
                {
                    ["backup_version"] = 1,
                    ["backup_guid"] = null,
                    ["backup_type"] = 2,
                    ["backup_attr"] = 0,
                    ["backup_time"] = Directory.GetLastWriteTimeUtc(Native(path)).Ticks,
                }));
            }
            else
            {
                Later(() => Post(module, cmd, Finish, InvalidBackupFile, TypeResult, null));
            }
            return None;
        }

        private static JObject ReadImage(string path)
        {
            try
            {
                string full = Native(path);
                if (!File.Exists(full)) return null;
                var image = JObject.Parse(File.ReadAllText(full));
                return Str(image, "format") == ImageMarker ? image : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Disk service requests (PipeClient: PipeMsg / PipeReturnResult)

        /// <summary>
        /// PipeMsg {Cmd, Data} in, PipeReturnResult {Cmd, Data, Error_code} out (plain JSON). Cmd
        /// numbers are those of Models.Enums.PipeMsgCmd and PipeCommand. Enum (9) lists the machine's mounted fixed
        /// drives, one disk for each device (ListDisks); every device operation is checked for a payload and its step is only
        /// logged.
        /// </summary>
        public string HandleDiskServiceRequest(string json)
        {
            int cmd = 0;
            int error = None;
            JToken result = null;
            try
            {
                JObject request = JObject.Parse(json);
                cmd = Int(request, "cmd", 0);
                JToken data = Get(request, "data");
                Log.Info($"disk request cmd={cmd} data={data?.ToString(Formatting.None)}");
                switch (cmd)
                {
                    case 9: // Enum: disks and partitions
                        result = new JArray(ListDisks());
                        break;
                    case 37: // GetVolumeNumber
                    case 33: // CheckFileSystemSize
                        if (IsEmpty(data)) error = ErrPara; else result = 0;
                        break;
                    case 1: case 2: case 3: case 4: case 5: case 6: case 7: case 8: // partition edits, format
                    case 10: case 11: case 16: case 17: case 18: // migrate, convert, letters
                    case 19: case 20: case 21: case 22: // clone
                    case 24: case 30: case 31: case 38: case 39: // start disk, online, clean, init, BitLocker
                    case 40: case 42: case 50: case 51: case 52: case 53: case 60: case 61: case 70:
                        if (IsEmpty(data) && cmd != 22 && cmd != 52 && cmd != 61)
                        {
                            error = ErrPara;
                        }
                        else
                        {
                            Log.Info($"device step for cmd {cmd} reported, no device touched");
                            result = true;
                        }
                        break;
                    case 25: case 26: case 28: case 29: // PipeCommand: RecoveryCLSID, OnlyOfflineDisk, McisNotInform, LaunchIPE
                    case 32: case 34: case 35: case 36: case 41: case 63:
                        result = true;
                        break;
                    case 27: // PipeCommand LinkedSpaceWin11Tips: no ISO device here
                        result = null;
                        break;
                    default:
                        error = InvalidCmd;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("bad disk request: " + ex.Message);
                error = ErrPara;
            }
            return new JObject { ["Cmd"] = cmd, ["Data"] = result, ["Error_code"] = error }.ToString(Formatting.None);
        }

        // FileSystemType of the client by file-system name (index = value; "vfat" is read as fat32)
        private static readonly string[] FileSystems = { "", "hfs", "apfs", "ntfs", "fat12", "fat16", "fat32", "exfat", "ext2", "ext3", "ext4", "refs" };
        private const int Gpt = 1, NormalPartition = 1, PrimaryPartition = 1;

        /// <summary>
        /// The machine's mounted fixed drives (DriveInfo; file system, read-only flag and device from
        /// /proc/mounts where there is one) as GPT disks, one for each device the drives come from
        /// (without a /proc/mounts line, as on Windows, a drive is its own device). Each disk's partitions
        /// lie one after another from 1 MiB, with the fields the client's DiskInfo and PartitionInfo are
        /// read by. The drive holding the system root ("/", on Windows the system folder's drive) is the
        /// system and OS partition; its disk is the system disk and comes first, the others follow by
        /// device name. Only a non-system disk may take a rescue image (Is_migrate). A GPT disk has no
        /// active flag, so no partition carries the boot indicator.
        /// </summary>
        private static IEnumerable<JObject> ListDisks()
        {
            var mounts = new Dictionary<string, string[]>();
            if (File.Exists("/proc/mounts"))
            {
                foreach (string[] m in File.ReadAllLines("/proc/mounts").Select(l => l.Split(' ')).Where(m => m.Length > 3))
                {
                    mounts[m[1]] = m;
                }
            }
            string root = Path.GetPathRoot(string.IsNullOrEmpty(Environment.SystemDirectory) ? "/" : Environment.SystemDirectory);
            bool IsSystem(DriveInfo d) => string.Equals(d.Name, root, StringComparison.OrdinalIgnoreCase);
            var devices = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                .GroupBy(d => mounts.TryGetValue(d.Name, out string[] m) ? m[0] : d.Name)
                .OrderBy(g => g.Any(IsSystem) ? 0 : 1)
                .ThenBy(g => g.Key, StringComparer.Ordinal)
                .ToList();
            for (int index = 0; index < devices.Count; index++)
            {
                long offset = 1048576;
                var partitions = new JArray();
                foreach (var d in devices[index])
                {
                    string mount = d.Name.TrimEnd('\\'); // "C:" on Windows, "/" or "/home" here
                    string letter = mount.TrimEnd(':');
                    mounts.TryGetValue(d.Name, out string[] m);
                    string fs = m?[2] ?? d.DriveFormat;
                    int fsType = Math.Max(0, Array.IndexOf(FileSystems, fs == "vfat" ? "fat32" : fs.ToLowerInvariant()));
                    bool readOnly = m != null && m[3].Split(',').Contains("ro");
                    partitions.Add(new JObject
                    {
                        ["Device_id"] = d.Name,
                        ["Mount_point"] = mount,
                        ["Disk_letter"] = letter,
                        ["Drive_letter"] = letter,
                        ["Drive"] = letter,
                        ["Drtype"] = ((int)d.DriveType).ToString(),
                        ["Name"] = d.VolumeLabel,
                        ["Index"] = partitions.Count + 1,
                        ["Disk_offset"] = offset,
                        ["Part_offset"] = offset,
                        ["Total_size"] = (double)d.TotalSize,
                        ["Part_size"] = d.TotalSize,
                        ["Disk_size"] = d.TotalSize,
                        ["Free_size"] = (double)d.AvailableFreeSpace,
                        ["Used_Size"] = (double)(d.TotalSize - d.AvailableFreeSpace),
                        ["File_system"] = fs,
                        ["System_type"] = fsType,
                        ["Filesys_type"] = fsType,
                        ["Dpt_fs"] = fsType,
                        ["Dpt_type"] = Gpt,
                        ["DptType"] = Gpt,
                        ["Partition_type"] = NormalPartition,
                        ["Origin_partition_type"] = PrimaryPartition,
                        ["Is_system_partition"] = IsSystem(d),
                        ["Is_ospartition"] = IsSystem(d),
                        ["Boot_indicator"] = false,
                        ["Can_read"] = true,
                        ["Can_write"] = !readOnly,
                        ["Is_readonly"] = readOnly,
                    });
                    offset += d.TotalSize;
                }
                bool systemDisk = devices[index].Any(IsSystem);
                yield return new JObject
                {
                    ["Device_id"] = "standin-disk-" + index,
                    ["Name"] = "BaseLib stand-in disk",
                    ["Index"] = index,
                    ["Total_size"] = offset,
                    ["Sector_size"] = 512,
                    ["Dpt_type"] = Gpt,
                    ["Is_system_disk"] = systemDisk,
                    ["Is_migrate"] = !systemDisk,
                    ["Is_online"] = true,
                    ["Hardware_type"] = 0, // HardwareType.Normal: writable
                    ["Partition_count"] = partitions.Count,
                    ["Partitions"] = partitions,
                };
            }
        }

        #endregion

        #region JSON helpers (names compared without case: the client may write Module_id or module_id)

        private static JToken Get(JObject o, string name) => o?.GetValue(name, StringComparison.OrdinalIgnoreCase);

        private static string Str(JObject o, string name)
        {
            JToken t = Get(o, name);
            return t == null || t.Type == JTokenType.Null ? null : t.ToString();
        }

        private static int Int(JObject o, string name, int fallback)
        {
            JToken t = Get(o, name);
            return t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) ? (int)t : fallback;
        }

        private static long Long(JObject o, string name)
        {
            JToken t = Get(o, name);
            return t != null && (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) ? (long)t : 0;
        }

        private static List<string> Strings(JToken t)
        {
            return (t as JArray)?.Where(x => x.Type == JTokenType.String && !string.IsNullOrWhiteSpace((string)x)).Select(x => (string)x).ToList() ?? new List<string>();
        }

        private static bool IsEmpty(JToken t) => t == null || t.Type == JTokenType.Null;

        /// <summary>Client paths are Windows paths; on Linux backslashes become slashes.</summary>
        private static string Native(string path)
        {
            if (path == null) return null;
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        private static bool IsUnder(string file, string chosen)
        {
            string c = chosen.TrimEnd(Path.DirectorySeparatorChar);
            return string.Equals(file, c, StringComparison.OrdinalIgnoreCase)
                || file.StartsWith(c + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
