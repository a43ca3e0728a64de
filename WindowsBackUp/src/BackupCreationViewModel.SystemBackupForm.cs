/*
 * Drives the system-backup creation screen. On load it resets every form field, takes the first
 * disk flagged Sys, sets which of its partitions start checked and binds the disk list to the
 * view. Partition toggles and refreshes feed CalculateSystemBackupSize. Its byte total,
 * EstimatedSize, is then turned into a time string by CalculationEstimatedTime through
 * GetDiskSpeed and FormatTimeSpan, so the size must always be recomputed before the time. The
 * destination picker validates the folder, asks for confirmation when it lies on a system-disk
 * partition, and joins it with the task name. The isLoaded flag, set at the end of loading, lets
 * the first user change log one usage event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// 备份系统任务视图模型类。
/// <para>提供系统备份功能，包括系统分区选择、备份源管理、备份参数设置等。</para>
/// </summary>
public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    #region 公共方法

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="obj"></param>
    public override void OnLoaded(object obj)
    {
        // Reset, disk loading and base.OnLoaded all run inside one try. A failure anywhere is only
        // logged: base.OnLoaded is then skipped and isLoaded keeps its previous value.
        try
        {
            AppLogger3.LogInfo("BackSystemTaskViewModel 页面加载开始");

            // Reset runs first, so fields, size calculations and file sources left from an earlier
            // visit are cleared before new disk data is bound.
            Reset();

            // 获取分区信息
            var disklist = PipeClient.GetInstance().CloneDisks();
            if (disklist != null)
            {
                // Only the first disk with Is_system_disk set becomes SystemDiskInfo. If no disk is
                // flagged it stays null, the partition defaults below are skipped, and the full
                // disk list is still bound to the view.
                SystemDiskInfo = disklist.FirstOrDefault(d => d.Is_system_disk);
                if (SystemDiskInfo != null)
                {
                    AppLogger3.LogInfo("源文件提取的系统磁盘信息：" + SystemDiskInfo.Name);
                    var partitions = SystemDiskInfo.Partitions;
                    if (partitions != null)
                    {
                        // 过滤掉 ESP 分区
                        var filteredPartitions = partitions.Where(p => p.Partition_type != PartitionType.ESP);

                        // 转换为列表
                        var partitionList = filteredPartitions.ToList();

                        // The filtered list replaces the disk's own Partitions collection. Later
                        // size calculations and the system-drive check therefore see only these
                        // partitions.
                        SystemDiskInfo.Partitions = new ObservableCollection<PartitionInfo>(partitionList);
                        AppLogger3.LogInfo(string.Format("从源文件中检测到 {0} 个分区", partitionList.Count));

                        // 默认选中系统分区、ESP 分区、MSR 分区和引导分区
                        foreach (var partition in SystemDiskInfo.Partitions)
                        {
                            // A partition starts checked if any one of these flags holds. For
                            // example, a plain data partition with none of them starts unchecked,
                            // while one marked Is_system_partition or Boot_indicator starts
                            // checked.
                            partition.IsChecked = partition.Is_system_partition || partition.Partition_type == PartitionType.ESP || partition.Partition_type == PartitionType.MSR || partition.Boot_indicator;
                            AppLogger3.LogDebug(string.Format("分区已选中: {0} (系统分区: {1})", partition.Mount_point, partition.IsChecked));
                        }
                    }
                    else
                    {
                        AppLogger3.LogWarn("系统盘没有分区信息");
                    }
                }
                else
                {
                    AppLogger3.LogError("磁盘信息为空");
                }

                var filteredDisks = disklist;

                // 转换为列表
                var diskList = filteredDisks.ToList();

                // 绑定到视图
                DiskPartitionInfoCollection = new ObservableCollection<DiskInfo>(diskList);
                AppLogger3.LogInfo(string.Format("分区列表准备完成，包含 {0} 个分区", diskList.Count));

                // 记录启动日志
                BackupEventLogger.LogBackupStarted(string.Format("启动界面信息 {0}", obj), ViewType);
            }
            else
            {
                AppLogger3.LogError("getAllPartitions() 返回 null");
            }

            // base.OnLoaded is reached whenever nothing above threw, including the case where the
            // disk list was null and only an error was logged.
            base.OnLoaded(obj);

            AppLogger3.LogInfo("BackSystemTaskViewModel 页面加载完成");
            // isLoaded marks a freshly loaded page. PartitionSelectionChanged and
            // SelectBackupDestination clear it on the first user action, so only that action logs
            // a SettingChanged usage event.
            isLoaded = true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("页面加载失败: " + ex.Message);
        }
    }

    /// <summary>
    /// 重置新建备份任务视图模型。
    /// <para>重置系统备份相关属性、磁盘备份相关属性以及文件备份源和计划设置。</para>
    /// </summary>
    public void Reset()
    {
        // Each step assigns a fixed default. An exception part-way through leaves the remaining
        // fields with their old values and is only logged.
        try
        {
            AppLogger3.LogInfo("开始重置系统备份界面");

            // 重置系统备份相关属性
            EstimatedSize = 0;
            EstimatedTime = string.Empty;
            BackupBaseFolder = string.Empty;
            BackupStorageLocation = string.Empty;
            BackupName = string.Empty;

            // 重置磁盘备份相关属性
            DiskEstimatedSize = 0;
            DiskBackupBaseFolder = string.Empty;
            DiskbackupStorageLocation = string.Empty;
            DiskBackupName = string.Empty;

            // Cancelling comes before the sources are unsubscribed and removed, so it runs while
            // FileBackupSources still holds them.
            CancelSizeCalculations();

            // 重置文件备份相关属性
            foreach (var source in FileBackupSources)
            {
                // Each source is unsubscribed before the Clear below. Once the collection is
                // emptied, this method holds no reference left to detach it with.
                source.Unsubscribe();
            }

            FileBackupSources.Clear();
            ResetStatistics();
            FileBackupBaseFolder = string.Empty;
            FileBackupStorageLocation = string.Empty;
            FileBackupName = string.Empty;

            // 如果是文件备份类型，重新生成默认备份位置
            if (ViewType == BackupType.Files)
            {
                // Only the Files view gets a regenerated default storage location. For other views
                // it stays empty until a folder is chosen.
                FileBackupStorageLocation = GetBackupTargetPath(BackupType.Files);
            }
            FileBackupPlanType = FileBackupPlanType.Timing;
            FileBackupPlanTimingValue = "1";
            FileBackupPlanTimingUnit = 1;
            FileBackupPlanBehaviorCount = string.Empty;
            FileBackupPlanAutoClean = false;
            FileBackupPlanCleanRetainCount = string.Empty;
            IsFileBackupDropActive = false;

            // 重置通用界面信息
            FileBackupSourceSummary = Localizer.GetString("BackupTask.New.AddFiles.CountTip");
            pendingBackupName = string.Empty;

            AppLogger3.LogInfo("系统备份界面重置完成");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("重置系统备份界面失败: " + ex.Message);
        }
    }

    /// <summary>
    /// 部分界面信息重置
    /// </summary>
    protected override void ResetForm()
    {
        // Unlike Reset, this keeps the entries in FileBackupSources. For the Files view it cancels
        // calculations, unsubscribes each source and reports statistics before the base reset.
        // Other views go straight to base.ResetForm.
        try
        {
            AppLogger3.LogInfo("重置文件备份界面");

            // 重置文件备份相关属性
            if (ViewType == BackupType.Files)
            {
                CancelSizeCalculations();

                foreach (var source in FileBackupSources)
                {
                    source.Unsubscribe();
                }

                // Statistics are reported after unsubscribing, from the sources that are still in
                // the collection.
                ReportFileBackupStatistics();
            }

            base.ResetForm();
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("重置文件备份界面失败: " + ex.Message);
        }
    }

    /// <summary>
    /// 界面信息恢复
    /// </summary>
    protected override void RestoreView()
    {
        // The usage event is logged and base.RestoreView runs before the RefreshDisk message is
        // sent. Receivers therefore get the refresh only after the base view is restored, and an
        // exception in the base call means no message is sent.
        try
        {
            AppLogger2.LogEvent(UsageEventType.SystemBackup, UiEventType.BackToHome, "系统备份返回到首页");
            AppLogger3.LogInfo("向主界面发送刷新磁盘消息");
            base.RestoreView();

            // 发送刷新磁盘消息
            Messenger.Default.Send(MsgType.RefreshDisk, MsgType.RefreshDisk);

            AppLogger3.LogInfo("备份视图界面信息已更新");
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("更新备份视图界面信息失败: " + ex.Message);
        }
    }

    #endregion

    #region 私有方法

    /// <summary>
    /// 加载分区列表。
    /// <para>获取系统磁盘信息，恢复或初始化系统分区选择状态，并重新计算预计备份大小和时间。</para>
    /// </summary>
    private void LoadPartitionList()
    {
        // Selections are carried across a refresh by each partition's Disk_offset, not by list
        // position, so a partition that moves in the list keeps its check state.
        try
        {
            AppLogger3.LogInfo(StringResources.Get(1379938419));

            #region 保存当前分区选择状态

            // 保存当前分区选择状态，以便后续恢复
            Dictionary<long, bool> previousPartitionSelections = [];
            Dictionary<long, string> previousMountPoints = [];

            if (SystemDiskInfo?.Partitions != null)
            {
                foreach (var partition in SystemDiskInfo.Partitions)
                {
                    // If two partitions share an offset, the later one's check state and mount
                    // point overwrite the earlier entry.
                    previousPartitionSelections[partition.Disk_offset] = partition.IsChecked;
                    // 保存挂载点，用于后续比较系统分区信息
                    previousMountPoints[partition.Disk_offset] = partition.Mount_point ?? string.Empty;
                }

                AppLogger3.LogDebug(string.Format("已保存 {0} 个分区的当前选择状态", previousPartitionSelections.Count));
            }

            #endregion

            #region 加载分区数据

            // 获取系统盘的分区信息
            var allLocalDisks = PipeClient.GetInstance().CloneDisks();
            // A null disk list and a list without a system disk both end in the error branch below.
            // SystemDiskInfo and the estimates are then left untouched.
            DiskInfo newSysDiskInfo = allLocalDisks?.FirstOrDefault(d => d.Is_system_disk);
            if (newSysDiskInfo != null)
            {
                AppLogger3.LogInfo("开始处理磁盘信息: " + newSysDiskInfo.Name);

                // 过滤掉 ESP 分区和 MSR 分区
                var filteredPartitions = newSysDiskInfo.Partitions?
                    .Where(p => p.Partition_type != PartitionType.ESP && p.Partition_type != PartitionType.MSR)
                    .ToList();

                // When the new system disk has no Partitions, the null collection is kept and the
                // restore loop is skipped. SystemDiskInfo is still replaced and the estimates
                // recomputed.
                if (filteredPartitions != null)
                {
                    newSysDiskInfo.Partitions = new ObservableCollection<PartitionInfo>(filteredPartitions);
                    AppLogger3.LogInfo(string.Format("刷新后检测到 {0} 个分区", filteredPartitions.Count));

                    // 恢复分区的选择状态
                    int restoredCount = 0;
                    foreach (var partition in newSysDiskInfo.Partitions)
                    {
                        if (previousPartitionSelections.ContainsKey(partition.Disk_offset))
                        {
                            // A partition that was checked under mount point C: and now reports D:
                            // is forced unchecked. One that was unchecked, or whose mount point is
                            // unchanged, keeps its old state. A null mount point counts as empty
                            // on both sides of the comparison.
                            bool previousState = previousPartitionSelections[partition.Disk_offset];
                            string previousMountPoint = previousMountPoints[partition.Disk_offset];

                            // 添加对系统分区信息的安全检查
                            string currentMountPoint = partition.Mount_point ?? string.Empty;

                            // 如果之前选中，但当前分区的挂载点发生了变化，给出提示
                            if (previousState && (previousMountPoint != currentMountPoint))
                            {
                                // 强制取消选中状态，并记录日志
                                partition.IsChecked = false;
                                AppLogger3.LogDebug("分区 "
                                          + partition.Mount_point
                                          + " 的选择状态已被重置，因为其系统分区状态发生了变化。原来的挂载点："
                                          + previousMountPoint + "，现在的挂载点：" + currentMountPoint);
                            }
                            else
                            {
                                // 恢复之前的选择状态
                                partition.IsChecked = previousState;
                                AppLogger3.LogDebug(string.Format("恢复分区 {0} 的选择状态为: {1}", partition.Mount_point, previousState));
                            }
                            // restoredCount counts every partition matched by offset, including
                            // those forced unchecked, so the log reports matches rather than
                            // states kept.
                            restoredCount++;
                        }
                        else
                        {
                            // 新增的分区，使用默认状态
                            partition.IsChecked = partition.Partition_type == PartitionType.ESP || partition.Partition_type == PartitionType.MSR || partition.Is_system_partition;
                            // Offsets not seen before are checked only when Is_system_partition
                            // holds or the type is ESP or MSR. Unlike in OnLoaded, Boot_indicator
                            // plays no part here.
                            AppLogger3.LogDebug(string.Format("新增分区 {0} 设置默认选择状态为: {1}", partition.Mount_point, partition.IsChecked));
                        }

                        // 设置分区是否可选
                        partition.IsEnabled = partition.Partition_type != PartitionType.ESP && partition.Partition_type != PartitionType.MSR && !partition.Is_system_partition;
                    }

                    // IsEnabled is set on every partition in the loop, restored or new. It is
                    // false exactly where the partition is a system, ESP or MSR partition.
                    AppLogger3.LogInfo(string.Format("成功恢复 {0}/{1} 个分区的选择状态", restoredCount, newSysDiskInfo.Partitions.Count));
                }

                // 更新SysInfo
                SystemDiskInfo = newSysDiskInfo;

                // 重新计算预计备份大小
                CalculateSystemBackupSize();

                // The size is recomputed just before this call because CalculationEstimatedTime
                // reads EstimatedSize.
                EstimatedTime = CalculationEstimatedTime();
                AppLogger3.LogInfo("分区列表刷新完成");
            }
            else
            {
                AppLogger3.LogError(StringResources.Get(1379938904));
            }

            #endregion
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("加载分区列表时发生错误：" + ex.Message);
        }
    }

    /// <summary>
    /// 返回首页
    /// </summary>
    private void BackMainPage()
    {
        // Sends an empty string under the BackMainPage token. The navigation itself is left to
        // whichever recipient is registered for that token.
        try
        {
            AppLogger3.LogInfo("执行返回首页命令");
            Messenger.Default.Send(string.Empty, MsgType.BackMainPage);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("返回首页失败：" + ex.Message);
        }
    }

    /// <summary>
    /// 分区选择改变处理
    /// </summary>
    /// <param name="SelectedPartition">所选分区</param>
    private void PartitionSelectionChanged(object SelectedPartition)
    {
        try
        {
            // A parameter that is not a PartitionInfo is ignored, and nothing is recalculated.
            if (SelectedPartition is not PartitionInfo partition) return;

            // Only the first change after a load logs the SettingChanged event. Clearing isLoaded
            // suppresses the event for later changes until the page loads again.
            if (isLoaded)
            {
                AppLogger2.LogEvent(UsageEventType.SystemBackup, UiEventType.SettingChanged, "首次分区选择，已重置初始化标志");
                isLoaded = false;
            }

            AppLogger3.LogDebug(string.Format("分区 {0} 选择状态改变: {1}", partition.Mount_point, partition.IsChecked));

            // 重新计算预计备份大小
            CalculateSystemBackupSize();

            // 更新预计备份时间
            EstimatedTime = CalculationEstimatedTime();

            AppLogger3.LogDebug(string.Format(StringResources.Get(1379939138), EstimatedSize, EstimatedTime));
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("[BackSystemTaskViewModel] PartitionSelectionChanged 执行失败: " + ex.Message);
        }
    }

    /// <summary>
    /// 选择备份目标
    /// </summary>
    private void SelectBackupDestination()
    {
        try
        {
            // Shares the isLoaded flag with PartitionSelectionChanged, so whichever of the two
            // actions the user triggers first logs the event.
            if (isLoaded)
            {
                AppLogger2.LogEvent(UsageEventType.SystemBackup, UiEventType.SettingChanged, StringResources.Get(1379939795));
                isLoaded = false;
            }

            AppLogger3.LogInfo("执行选择备份位置命令（文件夹选择）");

            // 使用 FolderBrowserDialog 让用户选择备份目标文件夹
            using var folderDialog = new FolderBrowserDialog();
            folderDialog.Description = Localizer.GetString("BackupTask.New.BackupDestination.Dialog.Title");
            folderDialog.ShowNewFolderButton = true;

            // Cancelling the dialog leaves BackupBaseFolder and BackupStorageLocation unchanged.
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                string selectedFolder = folderDialog.SelectedPath;
                AppLogger3.LogInfo("用户选择的备份目标位置: " + selectedFolder);

                // 验证选择的路径
                if (!ValidateDestinationPath(selectedFolder))
                {
                    // 验证失败，不设置备份位置
                    return;
                }

                // 检测路径是否位于系统盘根目录
                if (IsRootPathOnSystemDrive(selectedFolder))
                {
                    AppLogger3.LogWarn("检测到系统盘根目录: " + selectedFolder);
                    // The check compares only the folder's drive root with the mount points of
                    // system-disk partitions. Any folder under C:\ therefore triggers this warning
                    // when C: is mounted from that disk. Declining leaves the previous destination
                    // unchanged.
                    bool userConfirmed = DialogService.ShowConfirmDialog(
                        Localizer.GetString("BackupTask.New.MessageBox.SystemDriveRoot.Title"),
                        Localizer.GetString("BackupTask.New.MessageBox.SystemDriveRoot.TaskMessage"),
                        Localizer.GetString("BackupTask.New.MessageBox.SystemDriveRoot.Message"),
                        MessageLevel.Warning
                    );
                    if (!userConfirmed)
                    {
                        AppLogger3.LogInfo("用户取消选择系统盘根目录: ");
                        return;
                    }
                }

                // 设置备份根目录
                BackupBaseFolder = selectedFolder;

                // 将选定的文件夹路径和备份名拼接成完整路径
                string fullBackupPath = Path.Combine(BackupBaseFolder, string.IsNullOrEmpty(BackupName) ? BackupDataAccessHelper.Instance
                                                    .GenerateDefaultTaskName(BackupType.System, BackupName) : BackupName);

                // Example: folder E:\Backups with BackupName MyTask gives E:\Backups\MyTask. With
                // an empty BackupName, E:\Backups is joined with the generated default task name
                // instead.
                BackupStorageLocation = fullBackupPath;

                AppLogger3.LogInfo("完整备份目标路径: " + BackupStorageLocation);
            }
            else
            {
                AppLogger3.LogInfo("用户取消了文件夹选择");
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("选择备份位置时出错: " + ex.Message);
        }
    }

    /// <summary>
    /// 判断选定的路径是否位于当前系统盘的某个分区上。
    /// </summary>
    /// <param name="path">选定的路径。</param>
    /// <returns>true 表示路径的根目录与系统盘某个分区的挂载点相同，否则为 false。</returns>
    private bool IsRootPathOnSystemDrive(string path)
    {
        // Any path on a drive whose root matches a system-disk partition's mount point returns
        // true, not only the root itself, because only Path.GetPathRoot of the path is compared.
        try
        {
            if (string.IsNullOrEmpty(path) || SystemDiskInfo?.Partitions == null)
            {
                return false;
            }

            // 获取选定路径的根目录
            string selectedRoot = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(selectedRoot))
            {
                return false;
            }

            // 标准化路径，便于比较
            selectedRoot = selectedRoot.TrimEnd('\\').ToUpper();
            // Trimming and then re-adding a single backslash makes D:, d:\ and D:\\ all compare as
            // D:\. ToUpper makes the match ignore case.
            if (!selectedRoot.EndsWith("\\"))
            {
                selectedRoot += "\\";
            }

            // 检查是否位于系统盘分区上
            foreach (var partition in SystemDiskInfo.Partitions)
            {
                // Partitions without a mount point are skipped, so unmounted partitions never
                // match.
                if (!string.IsNullOrEmpty(partition.Mount_point))
                {
                    string partitionRoot = partition.Mount_point.TrimEnd('\\').ToUpper();
                    if (!partitionRoot.EndsWith("\\"))
                    {
                        partitionRoot += "\\";
                    }

                    // 如果选定路径与系统盘分区相同，返回 true
                    if (selectedRoot == partitionRoot)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("验证路径是否有效时出错: " + ex.Message);
            // Any exception, such as Path.GetPathRoot rejecting invalid path characters, yields
            // false, and the caller then shows no warning.
            return false;
        }
    }

    /// <summary>
    /// 验证备份空间是否足够
    /// </summary>
    /// <param name="path">备份目标路径</param>
    /// <param name="task">备份任务模型</param>
    /// <returns>验证结果，true 表示空间足够，false 表示空间不足</returns>
    private bool ValidateBackupSpace(string path, BackupTaskModel task)
    {
        // Compares the bytes free on the target drive with task.TotalSize, and equal values pass.
        // For example, 100 GB free against a 120 GB task returns false. A null task, an empty
        // path, a drive that is not ready or any exception also gives false.
        try
        {
            if (string.IsNullOrEmpty(path) || task == null)
            {
                return false;
            }

            // 获取目标路径的驱动器信息
            string driveRoot = Path.GetPathRoot(path);
            // A relative path has an empty root and returns false here. A UNC root passes this
            // check but makes the DriveInfo constructor throw, so that case ends in the catch.
            if (string.IsNullOrEmpty(driveRoot))
            {
                return false;
            }

            // 创建驱动器信息对象
            DriveInfo driveInfo = new DriveInfo(driveRoot);

            // IsReady is false for a drive such as an empty removable drive. Reading
            // AvailableFreeSpace on such a drive would throw.
            if (!driveInfo.IsReady)
            {
                return false;
            }

            // 获取可用空间（字节）
            long availableSpace = driveInfo.AvailableFreeSpace;

            // 获取备份任务的总大小（字节）
            long requiredSpace = task.TotalSize;

            AppLogger3.LogInfo("可用存储空间: " + FormatSize(availableSpace)
                      + "所需备份空间: " + FormatSize(requiredSpace));

            // 验证空间是否足够
            return availableSpace >= requiredSpace;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("验证备份空间时出错: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 验证备份存储位置所在的驱动器是否可用。
    /// </summary>
    /// <param name="path">备份目标路径。</param>
    /// <returns>验证结果，true 表示驱动器可用，false 表示路径无效或驱动器不可用。</returns>
    private bool ValidateBackupStorageSpace(string path)
    {
        // Checks only that the path's drive is ready and that its root directory exists. Free
        // space is logged but never compared, so any ready, existing drive returns true.
        try
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // 获取目标路径的驱动器信息
            string driveRoot = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(driveRoot))
            {
                return false;
            }

            // 创建驱动器信息对象
            DriveInfo driveInfo = new DriveInfo(driveRoot);

            if (!driveInfo.IsReady)
            {
                AppLogger3.LogWarn("驱动器不可用: " + driveRoot);
                return false;
            }

            // 检查驱动器必须存在
            bool driveExists = Directory.Exists(driveRoot);
            if (!driveExists)
            {
                AppLogger3.LogWarn("驱动器不存在: " + driveRoot);
                return false;
            }

            // 获取可用空间（字节）
            long availableSpace = driveInfo.AvailableFreeSpace;

            AppLogger3.LogInfo("可用存储空间: " + path + " (" + driveRoot + "), " + FormatSize(availableSpace));

            // 存储空间校验直接通过
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("验证备份存储空间时出错: " + ex.Message);
            return false;
        }
    }

    #endregion

    #region 数据计算和估算功能

    /// <summary>
    /// 计算系统备份大小
    /// </summary>
    private void CalculateSystemBackupSize()
    {
        // Sums a size for each checked partition into EstimatedSize. When SystemDiskInfo or its
        // partitions are null the total stays 0, which makes CalculationEstimatedTime show its
        // calculating text. On an exception, EstimatedSize keeps its previous value.
        try
        {
            double totalSize = 0;

            // 计算已选择分区的大小
            if (SystemDiskInfo?.Partitions != null)
            {
                int checkedCount = 0;
                foreach (var partition in SystemDiskInfo.Partitions.Where(p => p.IsChecked))
                {
                    // 非 NTFS/exFAT 分区以及受 BitLocker 保护的分区按总大小计算
                    bool isUnlockedDisk = (partition.System_type != FileSystemType.NTFS
                        && partition.System_type != FileSystemType.exFAT)
                        || (partition.Bitlocker_status != BitLockerStatus.None
                        && (partition.Bitlocker_status != BitLockerStatus.Unlock
                            || partition.Is_used_disk_id));

                    // isUnlockedDisk selects the full Total_size in two cases: any file system
                    // other than NTFS or exFAT, or a BitLocker partition that is not in the Unlock
                    // state or has Is_used_disk_id set. Example: an unencrypted NTFS partition
                    // using 40 of 100 counts 40, FAT32 counts 100, and NTFS in Unlock without
                    // Is_used_disk_id counts its used size.
                    double partitionSize = isUnlockedDisk ? partition.Total_size : partition.Used_size;
                    totalSize += partitionSize;
                    checkedCount++;
                    AppLogger3.LogDebug("分区 " + partition.Mount_point
                            + " " + (isUnlockedDisk ? "已解锁BitLocker磁盘" : "大小计算中")
                            + ", 实际数据量：" + FormatSize(partitionSize));
                }

                AppLogger3.LogInfo(string.Format("计算完成 - 选中分区数: {0}, 备份文件大小: {1}", checkedCount, FormatSize(totalSize)));
            }
            else
            {
                AppLogger3.LogWarn("SysInfo为空，无法计算备份文件大小");
            }

            // 设置计算结果
            EstimatedSize = totalSize;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(StringResources.Get(1379939421) + ex.Message);
        }
    }

    /// <summary>
    /// 估算备份时间
    /// </summary>
    /// <returns>估算的备份时间</returns>
    public string CalculationEstimatedTime()
    {
        // Converts EstimatedSize, treated as bytes, into a duration at a fixed speed chosen from
        // the system disk's media type.
        double size;

        try
        {
            if (SystemDiskInfo == null)
            {
                return "计算中...";
            }

            size = EstimatedSize;
            // A zero total, as when no partition is checked, shows the calculating text instead of
            // a zero duration.
            if (size <= 0)
            {
                return "计算中...";
            }

            // 根据磁盘类型选择速度单位
            double speedInMBps = GetDiskSpeed(SystemDiskInfo);

            // 转换为字节/秒
            double averageSpeed = speedInMBps * 1024 * 1024;

            // Example: 21,474,836,480 bytes (20 GiB) on an SSD at 50 MB/s, which is 52,428,800
            // bytes per second, gives 409.6 seconds. FormatTimeSpan shows that as 0 hours 6
            // minutes.
            double estimatedSeconds = size / averageSpeed;

            return FormatTimeSpan(estimatedSeconds);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("估算备份时间时出错: " + ex.Message);
            return Localizer.GetString("BackupTask.New.CalculatingFailed");
        }
    }

    /// <summary>
    /// 获取磁盘速度
    /// </summary>
    /// <param name="diskInfo">磁盘信息</param>
    /// <returns>磁盘速度（MB/S）</returns>
    private double GetDiskSpeed(DiskInfo? diskInfo)
    {
        // 缺省速度为 10 MB/S
        if (diskInfo == null)
        {
            return 10.0;
        }

        // 根据磁盘类型选择速度单位
        switch (diskInfo.Disk_type)
        {
            // Speeds are fixed estimates in MB/s, not measurements: SCM 100, SSD 50, FLASH 15, and
            // HDD, FILE and any other type 10.
            case DiskMediaType.SSD:
                return 50;
            case DiskMediaType.HDD:
                return 10;
            case DiskMediaType.FLASH:
                return 15;
            case DiskMediaType.SCM:
                return 100;
            case DiskMediaType.FILE:
                return 10;
            default:
                return 10;
        }
    }

    /// <summary>
    /// 格式化时间跨度
    /// </summary>
    /// <param name="seconds">秒数</param>
    /// <returns>格式化的时间字符串</returns>
    private string FormatTimeSpan(double seconds)
    {
        // CalculationEstimatedTime never passes a negative value, since it already returns early
        // for sizes of zero or below and all speeds are positive.
        if (seconds < 0)
        {
            return "计算中...";
        }

        // Hours and minutes are truncated, not rounded, and leftover seconds are dropped. For
        // example, 7,300 seconds gives 2 hours 1 minute.
        int hours = (int)(seconds / 3600);
        int minutes = (int)((seconds % 3600) / 60);

        // 若小时为零，则分钟最少1分钟
        if (hours == 0)
        {
            // Only a run under one hour is raised to at least 1 minute. So 30 seconds shows 0
            // hours 1 minute, while 3,630 seconds still shows 1 hour 0 minutes.
            if (minutes == 0 && seconds > 0)
            {
                minutes = 1;
            }
        }

        return string.Format(StringResources.Get(1379939363), hours, minutes);
    }

    #endregion
}
