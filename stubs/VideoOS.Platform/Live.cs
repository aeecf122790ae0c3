// Stand-in for the host SDK (VideoOS.Platform.Live): a camera's live metadata stream. The metadata
// item's "stream" file in the site folder is followed like tail -f: each line already there, then
// each line appended later, is one LiveContentEvent.
using System;
using System.IO;
using System.Threading;

namespace VideoOS.Platform.Live
{
    public class LiveStatusEventArgs : EventArgs
    {
    }

    public class MetadataContent
    {
        private readonly string _metadata;

        internal MetadataContent(string metadata)
        {
            _metadata = metadata;
        }

        public string GetMetadataString()
        {
            return _metadata;
        }
    }

    public class MetadataLiveContent
    {
        /// <summary>
        /// Null for an empty line.
        /// </summary>
        public MetadataContent Content { get; internal set; }
    }

    public class MetadataLiveSource
    {
        private const int PollMilliseconds = 100;
        private readonly Item _item;
        private volatile bool _closed;

        public MetadataLiveSource(Item item)
        {
            _item = item;
        }

        public bool LiveModeStart { get; set; }

        public event Action<MetadataLiveSource, MetadataLiveContent> LiveContentEvent;

        public event Action<MetadataLiveSource, Exception> ErrorEvent;

        public void Init()
        {
            if (LiveModeStart)
                new Thread(Follow) { IsBackground = true, Name = "MetadataLiveSource " + _item.Name }.Start();
        }

        public void Close()
        {
            _closed = true;
        }

        private void Follow()
        {
            // The stream starts once a handler is attached, as a live stream starts after connecting.
            while (LiveContentEvent == null && !_closed)
                Thread.Sleep(PollMilliseconds);
            Thread.Sleep(PollMilliseconds);
            try
            {
                string path = Site.PathOf(_item.Properties["stream"]);
                using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                {
                    var buffer = new char[4096];
                    // The start of a line whose end is not written yet.
                    string pending = "";
                    while (!_closed)
                    {
                        int read = reader.Read(buffer, 0, buffer.Length);
                        if (read == 0)
                        {
                            Thread.Sleep(PollMilliseconds);
                            continue;
                        }
                        pending += new string(buffer, 0, read);
                        int end;
                        while (!_closed && (end = pending.IndexOf('\n')) >= 0)
                        {
                            Raise(pending.Substring(0, end).TrimEnd('\r'));
                            pending = pending.Substring(end + 1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorEvent?.Invoke(this, ex);
            }
        }

        private void Raise(string line)
        {
            try
            {
                LiveContentEvent?.Invoke(this, new MetadataLiveContent { Content = line.Length == 0 ? null : new MetadataContent(line) });
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MetadataLiveSource", "live content handler failed", ex);
            }
        }
    }
}
