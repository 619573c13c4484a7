/*
 * Chooses the downloader for a download source. Mirror3 gets a DownloaderS3 and every other source
 * a DownloaderFTP; each is given the source through LoadDownloaderSource before it is returned.
 */
using AutoUpdate2.Common;

namespace AutoUpdate2
{
    /// <summary>
    /// Creates the downloader for the chosen download source.
    /// </summary>
    public static class DownloadFactory
    {
        public static DownloaderBase GetDownloader(DownloaderBase.DownloadSource source)
        {
            if (source == DownloaderBase.DownloadSource.Mirror3)
            {
                DownloaderBase s3Downloader = new DownloaderS3();
                s3Downloader.LoadDownloaderSource(source);
                return s3Downloader;
            }

            // Any source other than Mirror3 falls through to FTP.
            DownloaderBase ftpDownloader = new DownloaderFTP();
            ftpDownloader.LoadDownloaderSource(source);
            return ftpDownloader;
        }
    }
}
