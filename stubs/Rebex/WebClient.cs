// Stand-in for Rebex.Net.WebClient (file download with progress), with only the members the cloud
// connection calls: DownloadFile goes through the HTTP stand-in and raises DownloadProgressChanged
// on the calling thread as the bytes arrive.
using System;
using System.IO;
using System.Net;

namespace Rebex.Net
{
    public class WebClientProgressChangedEventArgs : EventArgs
    {
        internal WebClientProgressChangedEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; private set; }
    }

    public class WebClient
    {
        public Proxy Proxy { get; set; }

        public event EventHandler<WebClientProgressChangedEventArgs> DownloadProgressChanged;

        public void DownloadFile(string uri, string localPath)
        {
            string dir;
            try
            {
                dir = Path.GetDirectoryName(Path.GetFullPath(localPath));
            }
            catch (Exception)
            {
                dir = null;
            }
            if (dir == null || !Directory.Exists(dir) || Directory.Exists(localPath))
                throw new WebException("Local path is not a file path or its directory does not exist: " + localPath);

            HttpRequestCreator creator = new HttpRequestCreator();
            creator.Proxy = Proxy;
            HttpRequest request = creator.Create(uri);
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(localPath, FileMode.Create, FileAccess.Write))
            {
                long length = response.ContentLength, done = 0;
                int last = -1;
                byte[] buffer = new byte[65536];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    done += read;
                    int percent = length > 0 ? (int)Math.Min(100, done * 100 / length) : 0;
                    if (percent != last) Progress(last = percent);
                }
                if (last != 100) Progress(100);
            }
        }

        private void Progress(int percent)
        {
            EventHandler<WebClientProgressChangedEventArgs> handler = DownloadProgressChanged;
            if (handler != null) handler(this, new WebClientProgressChangedEventArgs(percent));
        }
    }
}
