/*
 * Drives a file-or-folder picker: the user first picks a partition, then moves between folders by
 * clicking a row, typing in the address box or going Back, then picks one entry and closes the
 * window through Import. Every move goes through OpenFileOrFolder, which rebuilds
 * FileOrFolderInfos for one path and sets Current_Path, while BackMain returns to the partition
 * list. SelectFileOrFolder writes the choice to selectedPath and Current_FileOrFolderName, and
 * IsImport becomes true only when the window is closed through Import, so the caller reads
 * selectedPath after the dialog closes. Extension and IsSelectFolder are set at construction and
 * decide what is listed and what may be picked.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using WindowsBackUp.Dialogs.FunDialogsModels;
using WindowsBackUp.Models;


public sealed class FileBrowserViewModel : ViewModelBase
{
    #region prop

    private ObservableCollection<PartitionInfo> partitions;
    private ObservableCollection<FileOrFolderInfo> fileOrFolderInfos;
    /// <summary>
    /// True while a partition's contents are shown and false while the partition list is shown.
    /// </summary>
    private bool selectPartition = false;
    private string current_path = string.Empty;
    /// <summary>
    /// Public so the caller can read it after the dialog closes; it is empty whenever no valid
    /// entry is picked.
    /// </summary>
    public string selectedPath = string.Empty;
    private string current_fileOrFolderName = null;
    /// <summary>
    /// "*" turns filtering off; any other value is compared with a file's extension after a dot is
    /// put in front, so "bak" matches ".bak".
    /// </summary>
    private string _extension = "*";
    private bool _isSelectFolder;
    private bool import = false;

    /// <summary>
    /// Flattens the partitions of every disk into one list, drops null entries and enables each
    /// partition so it can be clicked.
    /// </summary>
    public FileBrowserViewModel(string extension, bool isSelectFolder)
    {
        
            var diskInfos = PipeClient.GetInstance().CloneDisks();
            Partitions = new ObservableCollection<PartitionInfo>(
                diskInfos?.SelectMany(x => x?.Partitions)?.Where(x => x != null));
            foreach (var par in Partitions)
            {
               par.IsEnabled =true;
            }

            Extension = extension;
            IsSelectFolder = isSelectFolder;
            FileOrFolderInfos = new ObservableCollection<FileOrFolderInfo>();
       
    }

    #endregion


    #region prop
    /// <summary>
    /// prop
    /// </summary>
    public ObservableCollection<PartitionInfo> Partitions
    {
        get { return partitions; }
        set { partitions = value;
            this.RaisePropertyChanged("Partitions");
        }
    }

    public ObservableCollection<FileOrFolderInfo> FileOrFolderInfos
    {
        get { return fileOrFolderInfos; }
        set
        {
            fileOrFolderInfos = value;
            this.RaisePropertyChanged("FileOrFolderInfos");
        }
    }


    public bool IsSelectPartition
    {
        get { return selectPartition; }
        set
        {
            selectPartition = value;
            this.RaisePropertyChanged("IsSelectPartition");
        }
    }

    /// <summary>
    /// Empty means the partition list is shown; the change event is raised only when the value
    /// really differs.
    /// </summary>
    public string Current_Path
    {
        get { return current_path; }
        set
        {
            if (current_path != value)
            {
                current_path = value;
                this.RaisePropertyChanged("Current_Path");
            }
        }
    }
    public string Current_FileOrFolderName
    {
        get { return current_fileOrFolderName; }
        set
        {
            if (current_fileOrFolderName != value)
            {
                current_fileOrFolderName = value;
                this.RaisePropertyChanged("Current_FileOrFolderName");
            }
        }
    }

    public string Extension
    {
        get { return _extension; }
        set { _extension = value; }
    }

    public bool IsSelectFolder
    {
        get { return _isSelectFolder; }
        set { _isSelectFolder = value; }
    }

    public bool IsImport
    {
        get { return import; }
        set { import = value; }
    }

    #endregion

    #region command
    /// <summary>
    /// command
    /// </summary>
    public DelegateCommand<PartitionInfo> ExecutePartitionSelected
    {
        // Each getter builds a new DelegateCommand on every read, so the commands hold no state of
        // their own.
        get
        {
            return new DelegateCommand<PartitionInfo>(this.ExecutyPartitionSelected);
        }
    }


    public DelegateCommand<object> ExcuteDataGridRowClickCommand
    {
        get
        {
            return new DelegateCommand<object>(this.ExcuteDataGridRowClick);
        }
    }

    public DelegateCommand<object> ExcuteTextChangeCommand
    {
        get
        {
            return new DelegateCommand<object>(this.OnTextChange);
        }
    }
    public DelegateCommand ExcuteBack
    {
        get
        {
            return new DelegateCommand(this.Back);
        }
    }
    public DelegateCommand ExcuteBackMain
    {
        get
        {
            return new DelegateCommand(this.BackMain);
        }
    }
    public DelegateCommand<object> ExcuteImport
    {
        get
        {
            return new DelegateCommand<object>(this.Import);
        }
    }
    public DelegateCommand<object> SelectFileOrFolderCommand
    {
        get
        {
            return new DelegateCommand<object>(this.SelectFileOrFolder);
        }
    }
    #endregion

    #region functional method

    /// <summary>
    /// 磁盘选择膜啊，显示为显示该盘内容
    /// </summary>
    /// <param name="obj"></param>
    private void ExecutyPartitionSelected(PartitionInfo obj)
    {
        // Unallocated partitions and BitLocker-locked partitions are ignored, and the view stays
        // on the partition list.
        if (obj == null || obj.Mount_point == @"未分配" || obj.Bitlocker_status == WindowsBackUp.Models.Enums.BitLockerStatus.Lock)
        {
            return;
        }

        var path = obj.Mount_point;
        this.OpenFileOrFolder(path);
        this.IsSelectPartition = true;
    }

    /// <summary>
    /// Clears the list first and stores path as given, before a trailing backslash is added: "D:"
    /// is kept as Current_Path while the search pattern becomes "D:\*.*".
    /// </summary>
    private void OpenFileOrFolder(string path)
    {
        this.FileOrFolderInfos.Clear();
        this.Current_Path = path;
        FindFileData findData = new FindFileData();

        // The trailing backslash makes Path.Combine build each entry's full path as "D:\name".
        path = !path.EndsWith(@"\") ? path + @"\" : path;
        var findPath = Path.Combine(path, @"*.*");
        var findHandle = NativeMethods.FindFirstFile(findPath, ref findData);
        // A handle of -1 means nothing was returned, so the list stays empty.
        if (findHandle != new IntPtr(-1))
        {
            do
            {
                // In a do-while loop, continue jumps to the while condition, so the next entry is
                // still fetched after "." or "..".
                if (findData.fileName == "." || findData.fileName == "..")
                {
                    continue;
                }
                // The size joins two 32-bit halves: a high part of 1 and a low part of 5 give
                // 4294967301 bytes.
                var fileOrFolder = new FileOrFolderInfo()
                {
                    Name = findData.fileName,
                    FullPath = Path.Combine(path, findData.fileName),
                    IsDirectory = (findData.attributes & System.IO.FileAttributes.Directory) != 0,
                    Size = unchecked((long)findData.fileSizeHigh << 32 | findData.fileSizeLow) ,
                };
                if(!fileOrFolder.IsDirectory)
                {
                    fileOrFolder.Extension = Path.GetExtension(fileOrFolder.FullPath);
                }

              


                var isImport = false;
                // When a filter is set, directories are always listed so the user can keep
                // browsing, and a file is listed only if its extension matches exactly by ordinal
                // comparison: "bak" matches ".bak" but not ".BAK".
                if (Extension != "*")
                {
                    if (fileOrFolder.Extension == "." + Extension || (Extension == "*" || fileOrFolder.IsDirectory))
                    {
                        isImport = true;
                    }
                }
                else
                {
                    isImport = true;
                }

                if (isImport)
                {
                    var modifyLow = findData.lastWriteTimeLow;
                    var modifyHigh = findData.lastWriteTimeHigh;
                    // The two 32-bit write-time halves are joined into one file-time value and
                    // read as UTC.
                    var modifyFileTime = DateTime.FromFileTimeUtc(unchecked((long)modifyHigh << 32 | modifyLow));
                    fileOrFolder.ModifyTime = modifyFileTime;

                    this.FileOrFolderInfos.Add(fileOrFolder);
                }
            }
            while (NativeMethods.FindNextFile(findHandle, ref findData));
            // FindClose is called on the handle once the loop ends, and only when FindFirstFile returned a valid
            // handle.
            NativeMethods.FindClose(findHandle);
        }

        // Sorts with FileOrFolderComparer and replaces the whole collection, which raises
        // FileOrFolderInfos and makes the view rebind; without this step the entries keep the
        // order the native calls returned.
        if (this.FileOrFolderInfos?.Any() == true)
        {
            var temp = this.FileOrFolderInfos.ToList();
            temp.Sort(new FileOrFolderComparer());
            this.FileOrFolderInfos = new ObservableCollection<FileOrFolderInfo>(temp);
        }



    }

    /// <summary>
    /// datagrid选择处理方式
    /// </summary>
    /// <param name="obj"></param>
    private void ExcuteDataGridRowClick(object obj)
    {
        // Only a click on a directory row opens it; a click on a file does nothing here, because
        // picking is done by SelectFileOrFolder.
        if (obj is FileOrFolderInfo fileOrFolderPanel)
        {
            if (fileOrFolderPanel != null && fileOrFolderPanel.IsDirectory)
            {
                var filePath = fileOrFolderPanel.FullPath;
                this.OpenFileOrFolder(filePath);
            }
        }
    }


    /// <summary>
    /// text地址框修改处理方式
    /// </summary>
    /// <param name="obj"></param>
    private void OnTextChange(object obj)
    {
        // Partly typed text is ignored until it names an existing directory; the Current_Path
        // check skips a reload when the box only echoes the path OpenFileOrFolder just set.
        if (obj is string target)
        {
            if (target != null && !string.IsNullOrEmpty(target) && IsDirectoryPath(target))
            {
                if (this.Current_Path != target)
                {
                    this.OpenFileOrFolder(target);
                }
            }
        }
    }

    /// <summary>
    /// 返回上一级
    /// </summary>
    private void Back()
    {
        // When GetParentDirectory returns the path unchanged, the code falls back to GetPathRoot; if
        // that also returns the same path, the view goes back to the partition list.
        if (this.Current_Path == string.Empty)
        {
            return;
        }
        var result = FileEnumeration.GetParentDirectory(this.Current_Path);
        if (this.Current_Path == result)
        {
            var disk = FileEnumeration.GetPathRoot(this.Current_Path);
            if (disk == this.Current_Path)
            {
                this.BackMain();
            }
            else
            {
                this.OpenFileOrFolder(disk);
            }

        }
        else
        {
            this.OpenFileOrFolder(result);
        }
    }

    /// <summary>
    /// 返回最外层
    /// </summary>
    private void BackMain()
    {
        // The selection is cleared too, so an Import made from the partition list does not carry
        // an earlier choice.
        this.FileOrFolderInfos?.Clear();
        this.Current_Path = string.Empty;
        Current_FileOrFolderName = null;
        selectedPath = string.Empty;
        this.IsSelectPartition = false;
       
    }

    /// <summary>
    /// 通过磁盘操作面板导入路径
    /// </summary>
    /// <param name="obj"></param>
    private void Import(object obj)
    {

        // Runs only when the argument is a Window; IsImport is set before Close so code that
        // reacts to the close already sees true.
        if (obj is Window view)
        {
            if (this.IsSelectFolder == true && !string.IsNullOrEmpty(Current_Path) && string.IsNullOrEmpty(selectedPath))
            {
                selectedPath = Current_Path;
            }
            this.IsImport = true;
            view.Close();
        }
    }

    /// <summary>
    /// In folder mode only a directory is accepted, and otherwise only a file; any mismatch clears
    /// both selectedPath and the displayed name.
    /// </summary>
    private void SelectFileOrFolder(object obj)
    {
        if (obj is FileOrFolderInfo file)
        {
            if (this.IsSelectFolder == true)
            {
                if (file.IsDirectory == true)
                {
                    // The trailing backslash is trimmed so "D:\Data\" gives the name "Data" and
                    // not an empty string.
                    Current_FileOrFolderName = Path.GetFileName(file.FullPath.TrimEnd('\\'));
                    this.selectedPath = file.FullPath;
                }
                else
                {
                    Current_FileOrFolderName = null;
                    this.selectedPath = string.Empty;
                }
            }
            else
            {
                if (this.IsSelectFolder != true && file.IsDirectory != true)
                {
                    Current_FileOrFolderName = FileEnumeration.GetFileName(file.FullPath);
                    this.selectedPath = file.FullPath;
                }
                else
                {
                    Current_FileOrFolderName = null;
                    this.selectedPath = string.Empty;
                }
            }
        }
    }



    /// <summary>
    /// Returns true only when GetFileAttributes does not return 0xFFFFFFFF and bit 16 is set, which is the value
    /// of FileAttributes.Directory.
    /// </summary>
    public static bool IsDirectoryPath(string path)
    {
        var attr = NativeMethods.GetFileAttributes(path);
        const uint INVALID_FILE_ATTRIBUTES = 0xFFFFFFFF;
        return attr != INVALID_FILE_ATTRIBUTES && (attr & (uint)FileAttributes.Directory) != 0;
    }

    #endregion

}
