// Stand-in for the maker's TS.Downloader library: the single shared download client that fetches
// the rescue-media image and its config. The stand-in makes no network access: every download
// fails at once, raising DownloadFileCompleted with an error.
using System;
using System.ComponentModel;
using System.IO;

namespace TS.Downloader
{
    public sealed class SingleDownloadClient : IDisposable
    {
        public static SingleDownloadClient Instance { get; } = new SingleDownloadClient();

        private SingleDownloadClient()
        {
        }

        public object UserState { get; set; }

        public int AutoReconnectTimes { get; set; }

        public string Folder { get; private set; }

        public string FileName { get; private set; }

        public string FilePath { get; private set; }

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged
        {
            add { }
            remove { }
        }

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        public void DownloadFileAsync(string url, string folder, string fileName)
        {
            Folder = folder;
            FileName = fileName;
            FilePath = Path.Combine(folder, fileName);
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(new NotSupportedException("Downloads are not available: " + url), false, UserState));
        }

        public void Dispose()
        {
        }
    }

    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        internal DownloadProgressChangedEventArgs(int progressPercentage, object userState) : base(progressPercentage, userState)
        {
        }
    }
}
