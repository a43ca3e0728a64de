using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommonRegister.Helpers;
using Microsoft.Win32;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : DiskViewModel
{
    /// <summary>
    /// 未激活弹出注册激活框
    /// </summary>
    /// <returns></returns>
    private bool EnsureRegistered()
    {
        // The registration check runs again after the dialog closes, so activating from the dialog
        // lets the caller continue; if the user stays unregistered, the method returns false.
        if (!NewRegisterBuyHelper.IsRegisted)
        {
            Logger.Info("未激活状态下，不可执行原位恢复和硬盘分区管理");
            string _txtInfo = string.Format("(仅付费用户可使用{0}磁盘分区功能)", NavigationTarget.Restore);
            if (invokeType == SystemRestoreInvokeType.ImportInvoke)
            {
                _txtInfo = string.Format("(仅付费用户可使用{0}磁盘分区功能)", NavigationTarget.Import_Restore);
            }
            bool activeResult = DialogService.ShowSingleInstanceDialog(_txtInfo);
            if (!NewRegisterBuyHelper.IsRegisted)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 判断当前系统是否开启安全启动
    /// </summary>
    public bool CheckRegistryFlag()
    {
        // Returns true only when the value's text contains "1". A missing key, a missing value or
        // any exception gives false.
        try
        {
            using (RegistryKey localMachine = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\SecureBoot", false))
            {
                if (localMachine != null)
                {
                    string uEFISecureBootEnabled = localMachine.GetValue("UEFISecureBootEnabled")?.ToString() ?? string.Empty;
                    if (!string.IsNullOrEmpty(uEFISecureBootEnabled))
                    {
                        Logger.Info("SecureBootStatus:" + uEFISecureBootEnabled);
                        //uEFISecureBootEnabled为1表示启动项为UEFI模式
                        return uEFISecureBootEnabled.ToLower().Contains("1");
                    }
                }
                else
                {
                    Logger.Info("SecureBootStatus：null");
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Info(ex, ex.Message);
        }
        return false;
    }

    public void OnRestoreProgressReceived(DiskRestorePipeProgressReceiveInfo receiveInfo)
    {
        try
        {
            // If Restore_total_size is 0, the double division yields NaN or Infinity instead of
            // throwing. Both fail the 0.99 test below, so the bar keeps its last value.
            double value = (double)receiveInfo.Restore_size / receiveInfo.Restore_total_size;

            HaveRestoredSize = receiveInfo.Restore_size;
            NeedRestoreTotalSize = receiveInfo.Restore_total_size;
            CurrentRestoreLetterStr = receiveInfo.Source_letter;
            CurrentRestorePartNameStr = receiveInfo.Source_volume_name;
            double temVlue = Math.Round(value, 2);
            // The bar is never set above 0.99 here. For example, 0.996 rounds to 1.0 and is
            // skipped.
            if (temVlue <= 0.99)
            {
                RestoreProgressValue = temVlue;
            }

            // restoreStartTime must be in UTC for this span to be correct.
            ConsumedTime = DateTime.UtcNow - restoreStartTime;
        }
        catch
        {
        }
    }

    private void OnLibCommunicationReceived(BaseLibCommunicationInfo<string> baseInfo)
    {
        ProgressCallbackState callbackState = new ProgressCallbackState();
        callbackState.ViewModel = this;
        callbackState.ResponseInfo = baseInfo;
        Logger.Info("进入到恢复管理界面");
        // Returns at once; DispatchToUi runs after the disk rescan completes.
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().OnCompleted(callbackState.DispatchToUi);
    }

    /// <summary>
    /// Takes a fresh disk clone for each item and treats the entry with System_disk == 0 as the
    /// system disk. Items with no matching partition are skipped, so the result can hold fewer
    /// partitions than the input.
    /// </summary>
    private SystemDiskRestoreToSituData BuildRestoreToSituData(List<PreviewPartitionInfoItem> itemViewData)
    {
        SystemDiskRestoreToSituData systemDisk = new SystemDiskRestoreToSituData();
        DiskInfo tem;
        PartitionInfo restorePartitionInfo;
        foreach (var item in itemViewData)
        {
            PreviewPartitionSlotMatcher matcher = new PreviewPartitionSlotMatcher();
            matcher.PreviewItem = item;
            var diskData = PipeClient.GetInstance().CloneDisks();
            tem = diskData?.FirstOrDefault(x => x.System_disk == 0);

            if (tem != null)
            {
                systemDisk.Disk_Id = tem.Device_id;
                systemDisk.Sector_Size = tem.Sector_size;

                restorePartitionInfo = tem.Partitions.FirstOrDefault(matcher.MatchesPreviewItem);
                if (restorePartitionInfo != null)
                {
                    systemDisk.Restore_Partition_Data.Add(restorePartitionInfo);
                }
            }

        }

        return systemDisk;
    }

    private void RefreshRestoreToSituState(ObservableCollection<PreviewPartitionInfoItem> collection)
    {
        // Once navigation away has been sent, the page state is left as it is.
        if (hasSentInvoke)
        {
            return;
        }
        this.SysDiskIsDynamic = false;
        #region--------------------检测数据是否有改变-----------------------

        if (collection == null || collection.Count() == 0)
        {
            Logger.Info("并未解析出磁盘热词信息");
            this.IsNotEnableRestoreToSitu = false;
            this.IsEnabledNextStepBtn = false;
            return;
        }

        Logger.Info("解析出磁盘热词");

        DiskInfo resultSys = null;
        bool isBoolNext = true;
        #region 界面获取的系统盘热词信息
        var diskData = PipeClient.GetInstance().CloneDisks();
        if (diskData == null || diskData.Count() == 0)
        {
            Logger.Info("没有从界面上获取到系统盘相关信息");
            this.IsNotEnableRestoreToSitu = false;
            this.IsEnabledNextStepBtn = false;
            return;
        }

        if (previewDiskInfo == null)
        {
            Logger.Info("没有从启动二进制中解析到当前系统相关信息");
            this.IsNotEnableRestoreToSitu = false;
            this.IsEnabledNextStepBtn = false;
            return;
        }

        resultSys = diskData.FirstOrDefault(x => x.System_disk == 0);
        #endregion

        #region 过滤

        // A missing System_disk == 0 entry is reported as a dynamic system disk.
        if (resultSys == null)
        {
            Logger.Info("系统盘为动态盘");
            this.IsNotEnableRestoreToSitu = false;
            this.SysDiskIsDynamic = true;
            this.IsEnabledNextStepBtn = false;
            return;
        }

        //是否含有主系统分区
        if (collection.Where(x => x.Boot_type == (uint)BootType.System || x.Boot_type == (uint)BootType.UEFI_MBR_System).Count() == 0)
        {
            Logger.Info("备份数据中不包含系统分区");
            this.IsNotEnableRestoreToSitu = false;
            this.IsEnabledNextStepBtn = false;
            return;
        }

        var hasMbrSysPart = collection.Where(x => x.Boot_type == (uint)BootType.UEFI_MBR_System).Count() > 0;
        #endregion

        string uuid_Item = previewDiskInfo.Disk_md5;
        // Same fingerprint means the backup's system disk and the current one are treated as the
        // same disk.
        string uuid_diskInfo = Md5Hasher.ComputeFingerprintHex((ulong)resultSys.Sector_size, (ulong)resultSys.Total_size, resultSys.Dpt_type, resultSys.Name, resultSys.Vendor_name, resultSys.Serial_number, resultSys.Product_name, resultSys.Uuid);
        bool isSameDisk = uuid_Item == uuid_diskInfo;
        if (!hasMbrSysPart & isSameDisk)
        {
            Logger.Info("系统盘未更改");
            // Partitions below MinPartSizeMBytes are left out of the matching. If none remain, the
            // loop does not run, the Next button keeps its state and isBoolNext stays true.
            var systemFilterDatas = collection.Where(x => (x.Boot_type == (uint)BootType.System || x.Boot_type == (uint)BootType.UEFI_MBR_System) && x.Part_size >= ApplicationViewModel.Instance.MinPartSizeMBytes);
            if (systemFilterDatas.Count() > 0)
            {
                Logger.Info("存在可用于原位恢复的系统分区");
            }

            //过滤方式 以解析的系统盘启动盘和系统盘比较为准；如果可以找到就允许原位恢复，否则不允许
            foreach (var item in systemFilterDatas)
            {
                DynamicPartitionState matcher = new DynamicPartitionState();
                matcher.PreviewItem = item;
                var result = resultSys.Partitions.FirstOrDefault(matcher.MatchesPreviewPartition);
                if (result != null)
                {
                    this.IsEnabledNextStepBtn = true;
                    isBoolNext = true;
                }
                else
                {
                    Logger.Info($"解析出系统盘热词与界面展示系统盘热词对比不一致,{matcher.PreviewItem?.Part_offset}, {matcher.PreviewItem?.Part_size}, {matcher.PreviewItem?.Filesys_type}, {matcher.PreviewItem?.Origin_partition_type}, {matcher.PreviewItem?.Partition_type}");
                    this.IsEnabledNextStepBtn = false;
                    isBoolNext = false;
                    break;
                }
            }
        }
        else
        {
            Logger.Info("系统盘MD5值对比,当前系统盘MD5值" + uuid_Item + "   " + "启动盘二维码中系统盘MD5值" + uuid_diskInfo);
            // With a UEFI_MBR_System partition, Next is enabled even when a partition fails to
            // match; only isBoolNext drops.
            if (hasMbrSysPart)
            {
                isBoolNext = true;
                //这里循环过滤原始热词信息中可用分区
                foreach (var item in collection.Where(x => x.Boot_type == (uint)BootType.System || x.Boot_type == (uint)BootType.UEFI_MBR_System))
                {
                    PartitionMatcher matcher = new PartitionMatcher();
                    matcher.PreviewPartition = item;
                    var result = resultSys.Partitions.FirstOrDefault(matcher.MatchesPartition);
                    if (result == null)
                    {
                        Logger.Info($"解析出系统盘热词与界面展示系统盘热词对比不一致,{matcher.PreviewPartition?.Part_offset}, {matcher.PreviewPartition?.Part_size}, {matcher.PreviewPartition?.Filesys_type}, {matcher.PreviewPartition?.Origin_partition_type}, {matcher.PreviewPartition?.Partition_type}");
                        isBoolNext = false;
                        break;
                    }
                }

                this.IsEnabledNextStepBtn = true;
            }
            else
            {
                // A different disk with no UEFI_MBR_System partition disables both.
                isBoolNext = false;
                this.IsEnabledNextStepBtn = false;
            }
        }

        this.IsNotEnableRestoreToSitu = isBoolNext;
        #endregion
    }

    /// <summary>
    /// 将二维码解析出的分区数据转换为界面显示数据
    /// </summary>
    /// <param name="previewPartitionViewList"></param>
    /// <returns></returns>
    public ObservableCollection<PreviewPartitionInfoItem> BuildRestoreToSituData(List<PreviewPartitionInfo> previewPartitionViewList)
    {
        ObservableCollection<PreviewPartitionInfoItem> collection = new ObservableCollection<PreviewPartitionInfoItem>();
        int Id = 0;

        foreach (var item in previewPartitionViewList)
        {
            var driveLetter = item.Drive_letter;
            var partName = item.Part_name;
            Id++;
            // Part_ID is 1-based in list order. A letter without a colon gets one ("C" becomes
            // "C:"). Free_size is size minus used, so 500 and 120 give 380. A partition with
            // Boot_type 0 and type MSR is shown as ESP.
            collection.Add(new PreviewPartitionInfoItem
            {
                Part_ID = Id,
                //当前分区所在盘符
                Drive_letter = string.IsNullOrEmpty(driveLetter) ? "" : (driveLetter.Contains(":") ? driveLetter : driveLetter + ":"),
                //当前分区偏移量
                Part_offset = item.Part_offset,
                //已使用大小
                Used_size = item.Used_size,
                //总空间
                Part_size = item.Part_size,
                //剩余可用空间
                Free_size = item.Part_size - item.Used_size,
                //空白卷标
                Part_name = string.IsNullOrEmpty(partName) ? "无卷标" : partName,
                //分区对应的windows操作系统版本
                Windows_version = item.Windows_version,
                //文件系统类型
                Filesys_type = item.Filesys_type,
                //分区类型
                Partition_type = item.Partition_type,
                //原始分区类型
                Origin_partition_type = item.Origin_partition_type,
                //启动类型
                Boot_type = item.Boot_type == 0 && item.Partition_type == PartitionType.MSR ? (uint)BootType.ESP : item.Boot_type,
                //是否开启BitlockerStatus加密
                Bitlocker_status = item.Bitlocker_status,
            });
        }

        return collection;
    }

    /// <summary>
    /// 备份管理界面返回跳转
    /// 使用场景：上个页面为备份管理界面，点击返回可成功跳转
    /// </summary>
    public void NavigateToRestorePage()
    {
        // This blocks the calling thread for 600 ms before any message is sent.
        System.Threading.Thread.Sleep(600);

        //上一个页面表示从备份管理界面过来，则需要跳转回去
        if (hasSentInvoke)
        {
            return;
        }

        // Only the archive path sends Archive_ID; the import path sends RestorePageInovke without
        // it.
        if (invokeType == SystemRestoreInvokeType.BackupArchiveInvoke)
        {
            hasSentInvoke = true;
            ArchiveManageInovkeParameter inovkeArchiveParameter = new ArchiveManageInovkeParameter();
            inovkeArchiveParameter.PageInovkeType = ArchiveManageInovkeType.EnterRestorePageBackInovke;
            inovkeArchiveParameter.Task_ID = pendingByteCount;
            inovkeArchiveParameter.Archive_ID = this.SelectSuccessDocumentsID;
            Messenger.Default.Send<ArchiveManageInovkeParameter>(inovkeArchiveParameter, MsgType.BackupArchiveManage);
        }
        else
        {
            hasSentInvoke = true;
            ArchiveManageInovkeParameter inovkeImPortArchiveParameter = new ArchiveManageInovkeParameter();
            //上一个页面表示从导入界面过来，则需要跳转回去
            inovkeImPortArchiveParameter.PageInovkeType = ArchiveManageInovkeType.RestorePageInovke;
            inovkeImPortArchiveParameter.Task_ID = pendingByteCount;
            Messenger.Default.Send<ArchiveManageInovkeParameter>(inovkeImPortArchiveParameter, MsgType.BackupArchiveManage);
        }
    }

    /// <summary>
    /// 右侧磁盘分区检查，框选磁盘等操作
    /// </summary>
    private void UpdateDiskPartRestoreNextButton()
    {
        try
        {
            // Next needs at least one checked source and one checked target; any exception
            // disables it.
            if (DiskPartManagerItemCollection.Any(item => item.IsChecked) && DiskPartInfoItemCollection.Any(d => d.IsChecked == true))
            {
                DiskPartRestoreNextBtnIsEnabled = true;
            }
            else
            {
                DiskPartRestoreNextBtnIsEnabled = false;
            }
        }
        catch (Exception e)
        {
            Logger.Info("检测右侧磁盘分区报错：" + e.Message);
            DiskPartRestoreNextBtnIsEnabled = false;
        }
    }

    /// <summary>
    /// 恢复分区对应的数据大小
    /// </summary>
    private void CalculateSourceItemSize()
    {
        // Sums PartSize of checked partitions across all source disks. Checked partitions of 100
        // and 50 give 150.
        long itemSize = 0;

        foreach (var item in DiskPartManagerItemCollection)
        {
            foreach (var item1 in item.PartitionManagerItems)
            {
                if (item1.IsChecked)
                {
                    itemSize += item1.PartSize;
                }
            }
        }

        SourceItemSize = itemSize;
    }

    //过滤目标分区大小合适的，还要告知分区和磁盘的对应关系
    private void UpdateDiskSelectionState()
    {
        // Uses the first checked source disk only. Every call clears IsChecked and IsSelectedCheck
        // on all targets, so earlier choices do not survive a change of source.
        // CalculateSourceItemSize must run first, because SourceItemSize is read here.
        DiskInfo diskInfoitem;
        //分区类型为MBR 硬盘类型为MBR的情况特殊判断
        var diskpartitionmenagetem = DiskPartManagerItemCollection.FirstOrDefault(m => m.IsChecked);
        if (diskpartitionmenagetem != null)
        {
            var needLen = SourceItemSize;
            foreach (var item in DiskPartInfoItemCollection)
            {
                diskInfoitem = item;
                // This is true whenever the target table type equals the source's DptType, not
                // only for MBR.
                var isMBr = diskInfoitem.Dpt_type == diskpartitionmenagetem.DptType;
                var isEnoughSize = isMBr && (diskInfoitem.Total_size >= needLen);

                if (isMBr)
                {
                    diskInfoitem.IsEnabled = isEnoughSize;
                }
                else
                {
                    diskInfoitem.IsEnabled = (diskInfoitem.Total_size >= needLen);
                }

                //是否勾选了可写区域和是否是动态盘占位
                diskInfoitem.IsSelectedCheck = false;

                foreach (var item1 in diskInfoitem.Partitions)
                {
                    // Only a matching MBR pair goes through the primary/logical slot rules. It
                    // passes the number of checked source partitions and 0 for mbrCount.
                    if (diskInfoitem.Dpt_type == PartitionTableType.MBR && isMBr)
                    {
                        var isMBrResult = GetTargetPartType(diskInfoitem, item1, diskpartitionmenagetem.PartitionManagerItems.Count(m => m.IsChecked), needLen, 0);
                        item1.IsEnabled = isMBrResult.Item1;
                        item1.IsCanExtend = isMBr ? false : true;
                        item1.IsChecked = false;
                    }
                    else
                    {
                        // Every other pair needs the single partition to hold the whole
                        // SourceItemSize.
                        item1.IsEnabled = (isMBr || diskInfoitem.Total_size >= needLen) && (item1.Total_size >= SourceItemSize);
                        item1.IsCanExtend = isMBr ? false : true;
                        item1.IsChecked = false;
                    }
                }
            }
        }
        else
        {
            // With no source checked, every disk and partition is selectable and nothing is
            // extendable.
            foreach (var item in DiskPartInfoItemCollection)
            {
                diskInfoitem = item;
                diskInfoitem.IsEnabled = true;
                diskInfoitem.IsSelectedCheck = false;
                foreach (var item1 in diskInfoitem.Partitions)
                {
                    item1.IsEnabled = true;
                    item1.IsCanExtend = false;
                    item1.IsChecked = false;
                }
            }

        }

    }

    /// <summary>
    /// For MBR tables, decides whether the slot can hold the restored partitions and whether they
    /// go in as primary (MainPart) or logical (LogicalPart). Logical placement also needs room for
    /// the gaps from GetRequiredGapSize.
    /// </summary>
    private (bool, TargetPartType) GetTargetPartType(DiskInfo diskInfoitem, PartitionInfo partitionInfoitem, int needPartCount, long restoreParSize, int mbrCount)
    {
        if (diskInfoitem.Dpt_type == PartitionTableType.MBR)
        {
            // Partitions already counted through mbrCount are not placed again. Callers here pass
            // 0, so this equals needPartCount.
            var currentCount = needPartCount - mbrCount;
            // Existing entries whose Origin_partition_type is not NONE, plus mbrCount, are
            // compared against the four primary entries an MBR table holds.
            var hadDataCount = diskInfoitem.Partitions.Where(m => m.Origin_partition_type != OriginPartitionType.NONE).Count() + mbrCount;

            var hadPrimary = diskInfoitem.Partitions.Any(m => m.Origin_partition_type == OriginPartitionType.PRIMARY);
            var currentIndex = diskInfoitem.Partitions.IndexOf(partitionInfoitem);

            if (partitionInfoitem.Origin_partition_type == OriginPartitionType.PRIMARY || partitionInfoitem.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)
            {
                switch (hadDataCount)
                {
                    case 0:
                        return (partitionInfoitem.Total_size >= restoreParSize + GetRequiredGapSize(diskInfoitem, partitionInfoitem, currentCount), TargetPartType.LogicalPart);

                    case 1 or 2 or 3:
                        //只有一个主分区时，系统启动项备份了多个分区都可以恢复到主分区
                        if (currentCount == 1 && partitionInfoitem.Origin_partition_type == OriginPartitionType.PRIMARY)
                        {
                            return ((partitionInfoitem.Total_size >= restoreParSize), TargetPartType.MainPart);
                        }

                        // Primary placement is allowed only while new plus existing stays at three
                        // or less. For example, 2 existing and 1 new gives 3 and is accepted; 2
                        // existing and 2 new fall through to logical placement.
                        if (currentCount + hadDataCount <= 3)
                        {
                            return (partitionInfoitem.Total_size >= restoreParSize, TargetPartType.MainPart);
                        }
                        else
                        {
                            // With no PRIMARY entry on the disk, only the size plus gaps decides.
                            if (!hadPrimary)
                            {
                                return (partitionInfoitem.Total_size >= restoreParSize + GetRequiredGapSize(diskInfoitem, partitionInfoitem, currentCount), TargetPartType.LogicalPart);
                            }
                            else
                            {
                                //需要找到主分区，往前推
                                var primaryIndex = diskInfoitem.Partitions.FirstOrDefault(m => m.Origin_partition_type == OriginPartitionType.PRIMARY);
                                var primaryUnpartitionedIndex = diskInfoitem.Partitions.LastOrDefault(m => m.Origin_partition_type == OriginPartitionType.PRIMARY);

                                // hadPrimary is true in this branch, so both lookups above find an
                                // entry.
                                if (partitionInfoitem.Index > primaryUnpartitionedIndex.Index)
                                {
                                    var startIndex = diskInfoitem.Partitions.IndexOf(primaryUnpartitionedIndex) + 1;
                                    var endIndex = diskInfoitem.Partitions.IndexOf(partitionInfoitem);
                                    for (int i = startIndex; i < endIndex; ++i)
                                    {
                                        if (diskInfoitem.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                            return (false, TargetPartType.None);
                                    }
                                }

                                if (partitionInfoitem.Index < primaryIndex.Index)
                                {
                                    var startIndex = diskInfoitem.Partitions.IndexOf(primaryIndex) - 1;
                                    var endIndex = diskInfoitem.Partitions.IndexOf(partitionInfoitem);
                                    for (int i = startIndex; i > endIndex; --i)
                                    {
                                        if (diskInfoitem.Partitions[i].Origin_partition_type == OriginPartitionType.PRIMARY)
                                            return (false, TargetPartType.None);
                                    }
                                }

                                return (partitionInfoitem.Total_size >= restoreParSize + GetRequiredGapSize(diskInfoitem, partitionInfoitem, currentCount), TargetPartType.LogicalPart);
                            }
                        }

                    case 4:
                        if (partitionInfoitem.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED || hadPrimary)
                        {
                            return (false, TargetPartType.None);
                        }
                        else
                        {
                            return (partitionInfoitem.Total_size >= restoreParSize + GetRequiredGapSize(diskInfoitem, partitionInfoitem, currentCount), TargetPartType.LogicalPart);
                        }

                    // More than four counted entries leave no slot.
                    default:
                        return (false, TargetPartType.None);
                }
            }
            else
            {
                // A slot whose origin type is neither PRIMARY nor PRIMARY_UNPARTITIONED always
                // takes logical placement.
                return (partitionInfoitem.Total_size >= restoreParSize + GetRequiredGapSize(diskInfoitem, partitionInfoitem, currentCount), TargetPartType.LogicalPart);
            }
        }
        // Other table types pass without any count or size check here; the size test is left to
        // the caller.
        return (true, TargetPartType.None);
    }

    /// <summary>
    /// Extra bytes to reserve on top of the data size: one MiB per new partition, minus one MiB
    /// when a gap already sits in front of the target slot. For example, 3 new partitions in the
    /// first slot need 3 MiB; after an unallocated neighbour they need 2 MiB.
    /// </summary>
    private long GetRequiredGapSize(DiskInfo diskInfoitem, PartitionInfo partitionInfoitem, int needPartCount)
    {
        //分区类型为MBR 硬盘类型为MBR的情况特殊判断
        var currentIndex = diskInfoitem.Partitions.IndexOf(partitionInfoitem);
        PartitionInfo p = null;
        if (currentIndex > 0)
        {
            p = diskInfoitem.Partitions[currentIndex - 1];
        }
        if (p is null && partitionInfoitem.Disk_offset < 1 * 1024 * 1024)//如果是第一分区，则考虑头部偏移1M
        {
            // There is no preceding entry and the target starts within the first MiB, so every new
            // partition, the first included, gets a 1 MiB gap. 2 partitions need 2,097,152 bytes.
            return needPartCount * 1L * 1024 * 1024;
        }
        else
        {
            if (p is not null && p.Partition_type == PartitionType.Unallocated)//如果前面有空闲空间，则按正常情况考虑
            {
                // Unallocated space in front already supplies the leading gap.
                return (needPartCount - 1) * 1L * 1024 * 1024;
            }
            else if (p is null && partitionInfoitem.Disk_offset >= 1 * 1024 * 1024)
            {
                //第一分区并且是有磁盘头预留的
                return (needPartCount - 1) * 1L * 1024 * 1024;
            }
            else if ((p.Disk_offset + p.Total_size + 1 * 1024 * 1024) <= partitionInfoitem.Disk_offset)
            {
                //与前一分区之间留有1M空隙
                return (needPartCount - 1) * 1L * 1024 * 1024;
            }
            else
            {
                // The previous partition ends less than 1 MiB before this slot, so each new
                // partition needs its own MiB.
                return (needPartCount) * 1L * 1024 * 1024;
            }
        }
    }
}
