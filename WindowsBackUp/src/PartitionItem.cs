using System;
using System.Runtime.CompilerServices;
using WindowsBackUp.Models.Enums;

/// <summary>
/// One bindable record per partition. Every setter raises PropertyChanged only when the new value
/// differs, so assigning the same value again causes no UI refresh.
/// </summary>
public sealed class PartitionItem : TS.MvvmLight.BindBase
{
    private bool isChecked;
    /// <summary>
    /// Starts true, so a new item can be selected until something disables it.
    /// </summary>
    private bool isEnabled = true;
    private string driveLetter;
    private Int64 partOffset;
    private Int64 usedSize;
    private Int64 partSize;
    private string partName;
    private string windowsVersion;
    private FileSystemType filesysType;
    /// <summary>
    /// Starts as Unallocated until a partition type is assigned.
    /// </summary>
    private PartitionType partType = PartitionType.Unallocated;
    private OriginPartitionType originType;
    private bool bitlockerStatus;

    public bool IsChecked
    {
        get => isChecked;
        set
        {
            if (isChecked != value)
            {
                isChecked = value;
                // nameof keeps the raised name in step with the property if it is renamed.
                this.RaisePropertyChanged(nameof(IsChecked));
            }
        }
    }

    public bool IsEnabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled != value)
            {
                isEnabled = value;
                this.RaisePropertyChanged(nameof(IsEnabled));
            }
        }
    }

    public string DriveLetter
    {
        get => driveLetter;
        set
        {
            // String != compares text, not instances, so an equal string raises no notification;
            // null replaced by null raises none either.
            if (driveLetter != value)
            {
                driveLetter = value;
                this.RaisePropertyChanged(nameof(DriveLetter));
            }
        }
    }
    public Int64 PartOffset
    {
        get => partOffset;
        set
        {
            if (partOffset != value)
            {
                partOffset = value;
                this.RaisePropertyChanged(nameof(PartOffset));
            }
        }
    }

    public Int64 UsedSize
    {
        get => usedSize;
        set
        {
            if (usedSize != value)
            {
                usedSize = value;
                this.RaisePropertyChanged(nameof(UsedSize));
            }
        }
    }
    public Int64 PartSize
    {
        get => partSize;
        set
        {
            if (partSize != value)
            {
                partSize = value;
                this.RaisePropertyChanged(nameof(PartSize));
            }
        }
    }
    public string PartName
    {
        get => partName;
        set
        {
            if (partName != value)
            {
                partName = value;
                this.RaisePropertyChanged(nameof(PartName));
            }
        }
    }
    public string WindowsVersion
    {
        get => windowsVersion;
        set
        {
            if (windowsVersion != value)
            {
                windowsVersion = value;
                this.RaisePropertyChanged(nameof(WindowsVersion));
            }
        }
    }


    public FileSystemType FilesysType
    {
        get => filesysType;
        set
        {
            if (filesysType != value)
            {
                filesysType = value;
                this.RaisePropertyChanged(nameof(FilesysType));
            }
        }
    }

    public PartitionType PartType
    {
        get => partType;
        set
        {
            if (partType != value)
            {
                partType = value;
                this.RaisePropertyChanged(nameof(PartType));
            }
        }
    }
    public OriginPartitionType OriginType
    {
        get => originType;
        set
        {
            if (originType != value)
            {
                originType = value;
                this.RaisePropertyChanged(nameof(OriginType));
            }
        }
    }

    public bool BitlockerStatus
    {
        get => bitlockerStatus;
        set
        {
            if (bitlockerStatus != value)
            {
                bitlockerStatus = value;
                this.RaisePropertyChanged(nameof(BitlockerStatus));
            }
        }
    }
}
