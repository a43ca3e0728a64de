// Stand-in for the maker's TS.Downloader library: the single shared download client that fetches
// the rescue-media image and its config. It hands each download on to System.Net.WebClient
// (http://, https:// and file:// addresses), raises DownloadProgressChanged with the percentage and
// DownloadFileCompleted with WebClient's error or cancellation and the UserState set before the
// start; a failed download is tried again up to AutoReconnectTimes times.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace TS.Downloader
{
    public sealed class SingleDownloadClient : IDisposable
    {
        public static SingleDownloadClient Instance { get; } = new SingleDownloadClient();

        private readonly object sync = new object();
        private WebClient client;

        private SingleDownloadClient()
        {
        }

        public object UserState { get; set; }

        public int AutoReconnectTimes { get; set; }

        public string Folder { get; private set; }

        public string FileName { get; private set; }

        public string FilePath { get; private set; }

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// Saves url as folder\fileName. Completion is always raised, also when the address is not
        /// a valid one.
        /// </summary>
        public void DownloadFileAsync(string url, string folder, string fileName)
        {
            Folder = folder;
            FileName = fileName;
            FilePath = Path.Combine(folder, fileName);
            object state = UserState;
            try
            {
                Directory.CreateDirectory(folder);
                Start(new Uri(url), FilePath, state, AutoReconnectTimes);
            }
            catch (Exception ex) when (ex is UriFormatException || ex is ArgumentException || ex is IOException || ex is UnauthorizedAccessException || ex is NotSupportedException || ex is WebException)
            {
                DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(ex, false, state));
            }
        }

        private void Start(Uri address, string path, object state, int retries)
        {
            var web = new WebClient();
            web.DownloadProgressChanged += (s, e) => DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(e.ProgressPercentage, state));
            web.DownloadFileCompleted += (s, e) =>
            {
                lock (sync)
                {
                    if (client != web)
                    {
                        return; // replaced or disposed meanwhile
                    }
                    client = null;
                }
                web.Dispose();
                if (e.Error != null && !e.Cancelled && retries > 0)
                {
                    Start(address, path, state, retries - 1);
                    return;
                }
                DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(e.Error, e.Cancelled, state));
            };
            lock (sync)
            {
                client = web;
            }
            web.DownloadFileAsync(address, path);
        }

        /// <summary>
        /// Cancels a running download (its completion is not raised); the client stays usable.
        /// </summary>
        public void Dispose()
        {
            WebClient web;
            lock (sync)
            {
                web = client;
                client = null;
            }
            if (web != null)
            {
                web.CancelAsync();
                web.Dispose();
            }
        }
    }

    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        internal DownloadProgressChangedEventArgs(int progressPercentage, object userState) : base(progressPercentage, userState)
        {
        }
    }
}
