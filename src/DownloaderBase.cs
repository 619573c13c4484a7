using System;

namespace AutoUpdate2
{
    /// <summary>
    /// Represents a progress event
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Total number of bytes needed to download the file.
        /// </summary>
        public long BytesToDownload { get; set; }

        /// <summary>
        /// Total number of bytes downloaded.
        /// </summary>
        public long BytesDownloaded { get; set; }

        /// <summary>
        /// Name of the file downloading.
        /// </summary>
        public String FileName { get; set; }

        /// <summary>
        /// Construct a new event
        /// </summary>
        /// <param name="bytesToDownload">Total number of bytes needed to download the file.</param>
        /// <param name="bytesDownloaded">Total number of bytes downloaded.</param>
        /// <param name="fileName">Name of the file.</param>
        public ProgressEventArgs(long bytesToDownload, long bytesDownloaded, string fileName)
        {
            // No check ties the two counts together; BytesToDownload is 0 when the caller did not
            // ask for progress, so consumers must guard before dividing.
            BytesDownloaded = bytesDownloaded;
            BytesToDownload = bytesToDownload;
            FileName = fileName;
        }
    }


    /// <summary>
    /// Base class for a generic downloader
    /// </summary>
    public abstract class DownloaderBase
    {     
        /// <summary>
        /// Triggered when data is uploaded or downloaded successfully.
        /// </summary>
        public abstract event System.EventHandler<ProgressEventArgs> DownloadProgress;

        /// <summary>
        /// How many seconds to be wait for a remote response
        /// </summary>
        public int ResponseTimeout { get; set; }

        /// <summary>
        /// How many seconds to be wait for a remote action if it is not completed within this time frame, timout exception will be thrown
        /// </summary>
        public int ActionTimeout { get; set; }

        /// <summary>
        /// These private fields are not visible to derived classes; DownloaderHTTP declares its own
        /// host, user and pass and sets HostInUse separately.
        /// </summary>
        string host = null;
        string user = null;
        string pass = null;

        /// <summary>
        /// Reports the host chosen by the last LoadDownloaderSource call or constructor argument;
        /// DownloaderHTTP sets it only for a mirror.
        /// </summary>
        public String HostInUse
        {
            get { return host;}set {host=value;}
        }

        protected DownloaderBase() { }

        /// <summary>
        /// Source of the host and credentials used by the downloader
        /// </summary>
        public enum DownloadSource
        {
            /// <summary>
            /// The values are fixed integers, so code that stores or compares them as numbers
            /// depends on this order.
            /// </summary>
            Mirror1 = 0,
            Mirror2 = 1,
            Mirror3 = 2,
            /// <summary>
            /// Reads host, credentials and an optional root directory from a file in the
            /// application folder instead of using built-in values.
            /// </summary>
            IniFile = 3
        }

        /// <summary>
        /// Download a file from remote to local
        /// </summary>
        /// <param name="sourceFilePath">Remote file name to download (including relative path from downloader destinations root directory)</param>
        /// <param name="destFilePath">Local file path to save the file.</param>
        /// <param name="raiseProgress">If true then DownloadProgress event is raised several times as downloading proceeds.</param>
        public abstract void Download(string sourceFilePath, string destFilePath, bool raiseProgress);

        /// <summary>
        /// Upload a file from local to remote
        /// </summary>
        /// <param name="remoteFile">Remote file path to upload the file (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to upload to remote </param>
        public abstract void Upload(String remoteFile, String localFile);

        /// <summary>
        /// Delete a file from remote
        /// </summary>
        /// <param name="deleteFile">Remote file name to delete (including relative path from downloader destinations root directory)</param>
        public abstract void Delete(string deleteFile);

        /// <summary>
        /// Rename a file at remote
        /// </summary>
        /// <param name="currentFileNameAndPath">Existing remote file name to rename (including relative path from downloader destinations root directory)</param>
        /// <param name="newFileName">New remote file name to rename</param>
        public abstract void Rename(string currentFileNameAndPath, string newFileName);

        /// <summary>
        /// Creates new directory at remote
        /// </summary>
        /// <param name="newDirectory">Remote directory to create (including relative path from downloader destinations root directory)</param>
        public abstract void CreateDirectory(string newDirectory);
      
        /// <summary>
        /// Get the date and time a remote file was created
        /// </summary>
        /// <param name="fileName">Remote file name to get info about (including relative path from downloader destinations root directory)</param>
        /// <returns>File created date and time nullable if file does not exists.</returns>
        public abstract DateTime? GetFileCreatedDateTime(string fileName);
      
        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <returns>Size in bytes of the file</returns>
        public abstract long GetFileSize(string fileName);

        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <param name="useSizeCommand">Use SIZE command to get size info or a dedicated alternative command</param>
        /// <returns>Size in bytes of the file</returns>
        public abstract string  GetFileSize(string fileName,bool useSizeCommand);
       
        /// <summary>
        /// Name of files and directories in specific directory in remote (Plain list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>List of files and directories inside the directory</returns>
        public abstract string[] DirectoryListSimple(string directory);

        /// <summary>
        /// Name of files and directories in specific directory in remote (Detailed list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public abstract string[] DirectoryListDetailed(string directory);

        /// <summary>
        /// List of files at specific location in remote (Mirror Specific)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public abstract string[] GetFileList(string directory);
        

        /// <summary>
        /// Sets host, user and passwod values 
        /// </summary>
        /// <param name="source">Mirror1 or Mirror2 or Mirror3 or IniFile </param>
        public abstract void LoadDownloaderSource(DownloadSource source);
      
    }
}
