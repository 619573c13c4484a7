using System;
using System.IO;
using System.Net;
using System.Collections;

namespace AutoUpdate2
{
    /// <summary>
    /// A class that derives from DownloaderBase containing necessary methods and properties for downloading operations through the FTP protocol
    /// </summary>
    public class DownloaderFTP : DownloaderBase
    {
        /// <summary>
        /// Triggered when data is uploaded or downloaded successfully.
        /// </summary>
        public override event System.EventHandler<ProgressEventArgs> DownloadProgress;

        /// <summary>
        /// Host (ftp://name[:port]), user and password every request is built from.
        /// </summary>
        string host = null;
        string user = null;
        string pass = null;

        /// <summary>
        /// Transfers are copied in 2048-byte chunks.
        /// </summary>
        int bufferSize = 2048;
        /// <summary>
        /// When set, every remote path becomes host/rootDirectory/path; otherwise it is host/path.
        /// </summary>
        string rootDirectory = null;

        /// <summary>
        /// Raise DownloadProgress event
        /// </summary>
        protected void OnDownloadProgress(ProgressEventArgs e)
        {
            if (DownloadProgress != null)
                DownloadProgress(this, e);
        }

        /// <summary>
        /// Sets host, user and passwod values 
        /// </summary>
        /// <param name="source">Mirror1 or Mirror2 or Mirror3 or IniFile </param>
        public override void LoadDownloaderSource(DownloadSource source)
        {
            // Mirror3 is an S3 bucket, served by DownloaderS3 only.
            if (source == DownloadSource.Mirror3)
                throw new NotSupportedException("Mirror 3 is served by the S3 downloader.");
            if (source == DownloadSource.Mirror1)
            {
                host = "ftp://mirror1.vendor.example";
                HostInUse = host;
                user = "<MIRROR1_USER>";
                pass = "<MIRROR1_PASSWORD>";
            }
            if (source == DownloadSource.Mirror2)
            {
                host = "ftp://mirror2.vendor.example";
                HostInUse = host;
                user = "<MIRROR2_USER>";
                pass = "<MIRROR2_PASSWORD>";
            }
            if (source == DownloadSource.IniFile)
            {
                //Try getting detail from "NPOSFTP.ini" file placed in the application path.
                String fileName = Path.Combine(AppContext.ApplicationPath, "NPOSFTP.ini");
                ArrayList sList = new ArrayList();
                string s = string.Empty;
                if (File.Exists(fileName))
                {
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        while ((s = sr.ReadLine()) != null)
                            sList.Add(s.Trim());
                    }
                    // Host, user and password lines; a fourth line is the root directory.
                    if (sList.Count >= 3)
                    {
                        host = Convert.ToString(sList[0]);
                        HostInUse = host;
                        user = Convert.ToString(sList[1]);
                        pass = Convert.ToString(sList[2]);

                        if (sList.Count >= 4)
                        {
                            rootDirectory = Convert.ToString(sList[3]);
                        }
                    }
                }
                else
                {
                    Program.ShowMessage(String.Format("Required NPOSFTP.ini file not found in {0}", AppContext.ApplicationPath), System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Constructor with host, user and password
        /// </summary>
        /// <param name="hostIP">FTP host (ftp://name[:port]).</param>
        /// <param name="userName">User name for the FTP connection.</param>
        /// <param name="password">Password for the FTP connection.</param>
        public DownloaderFTP(string hostIP, string userName, string password)
        {
            host = hostIP;
            HostInUse = host;
            user = userName;
            pass = password;
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }

        /// <summary>
        /// Construct a new FTP downloader class with defult host, user and passowrd  
        /// </summary>
        public DownloaderFTP()
        {
            LoadDownloaderSource(DownloadSource.Mirror1);
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }

        /// <summary>
        /// Builds a binary, passive request for host/rootDirectory/remotePath; remote paths may use "\" and may start with one.
        /// </summary>
        /// <param name="remotePath">Remote path (including relative path from downloader destinations root directory)</param>
        /// <param name="method">FTP method (WebRequestMethods.Ftp)</param>
        /// <param name="isDirectory">Ends the URL with "/" so that the folder itself is addressed.</param>
        FtpWebRequest CreateRequest(string remotePath, string method, bool isDirectory)
        {
            string path = remotePath.Replace('\\', '/').Trim('/');
            if (!string.IsNullOrEmpty(rootDirectory))
                path = rootDirectory.Replace('\\', '/').Trim('/') + "/" + path;
            string uri = host.TrimEnd('/') + "/" + path;
            if (isDirectory && !uri.EndsWith("/"))
                uri = uri + "/";

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = method;
            request.Credentials = new NetworkCredential(this.user, this.pass);
            request.UseBinary = true;
            request.UsePassive = true;
            request.KeepAlive = false;
            request.Timeout = ResponseTimeout * 1000;
            request.ReadWriteTimeout = ActionTimeout * 1000;
            return request;
        }

        /// <summary>
        /// Lines of a listing of a remote folder, empty lines dropped.
        /// </summary>
        string[] ReadListing(string directory, string method)
        {
            FtpWebRequest request = CreateRequest(directory, method, true);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Download a file from remote to local
        /// </summary>
        /// <param name="remoteFile">Remote file name to download (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to save the file.</param>
        /// <param name="raiseProgress">If true then DownloadProgress event is raised several times as downloading proceeds.</param>
        public override void Download(string remoteFile, string localFile, bool raiseProgress)
        {
            long bytesToDownload = 0;
            if (raiseProgress)
                bytesToDownload = GetFileSize(remoteFile);

            FtpWebRequest request = CreateRequest(remoteFile, WebRequestMethods.Ftp.DownloadFile, false);
            using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
            using (Stream ftpStream = response.GetResponseStream())
            using (FileStream saveStream = new FileStream(localFile, FileMode.Create))
            {
                byte[] buffer = new byte[bufferSize];
                long bytesDownloaded = 0;
                int size;
                while ((size = ftpStream.Read(buffer, 0, bufferSize)) > 0)
                {
                    saveStream.Write(buffer, 0, size);
                    bytesDownloaded += size;
                    if (raiseProgress)
                        OnDownloadProgress(new ProgressEventArgs(bytesToDownload, bytesDownloaded, remoteFile));
                }
            }
        }

        /// <summary>
        /// Upload a file from local to remote
        /// </summary>
        /// <param name="remoteFile">Remote file path to upload the file (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to upload to remote </param>
        public override void Upload(string remoteFile, string localFile)
        {
            FtpWebRequest request = CreateRequest(remoteFile, WebRequestMethods.Ftp.UploadFile, false);
            using (FileStream loadStream = new FileStream(localFile, FileMode.Open, FileAccess.Read))
            {
                using (Stream ftpStream = request.GetRequestStream())
                {
                    byte[] buffer = new byte[bufferSize];
                    int size;
                    while ((size = loadStream.Read(buffer, 0, bufferSize)) > 0)
                        ftpStream.Write(buffer, 0, size);
                }
            }
            request.GetResponse().Close();
        }

        /// <summary>
        /// Delete a file from remote
        /// </summary>
        /// <param name="deleteFile">Remote file name to delete (including relative path from downloader destinations root directory)</param>
        public override void Delete(string deleteFile)
        {
            CreateRequest(deleteFile, WebRequestMethods.Ftp.DeleteFile, false).GetResponse().Close();
        }

        /// <summary>
        /// Rename a file at remote
        /// </summary>
        /// <param name="currentFileNameAndPath">Existing remote file name to rename (including relative path from downloader destinations root directory)</param>
        /// <param name="newFileName">New remote file name to rename</param>
        public override void Rename(string currentFileNameAndPath, string newFileName)
        {
            FtpWebRequest request = CreateRequest(currentFileNameAndPath, WebRequestMethods.Ftp.Rename, false);
            request.RenameTo = newFileName;
            request.GetResponse().Close();
        }

        /// <summary>
        /// Creates new directory at remote
        /// </summary>
        /// <param name="newDirectory">Remote directory to create (including relative path from downloader destinations root directory)</param>
        public override void CreateDirectory(string newDirectory)
        {
            CreateRequest(newDirectory, WebRequestMethods.Ftp.MakeDirectory, false).GetResponse().Close();
        }

        /// <summary>
        /// Get the date and time a remote file was created
        /// </summary>
        /// <param name="fileName">Remote file name to get info about (including relative path from downloader destinations root directory)</param>
        /// <returns>File created date and time nullable if file does not exists.</returns>
        public override DateTime? GetFileCreatedDateTime(string fileName)
        {
            using (FtpWebResponse response = (FtpWebResponse)CreateRequest(fileName, WebRequestMethods.Ftp.GetDateTimestamp, false).GetResponse())
            {
                return response.LastModified;
            }
        }

        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <returns>Size in bytes of the file</returns>
        public override long GetFileSize(string fileName)
        {
            using (FtpWebResponse response = (FtpWebResponse)CreateRequest(fileName, WebRequestMethods.Ftp.GetFileSize, false).GetResponse())
            {
                return response.ContentLength;
            }
        }

        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <param name="useSizeCommand">Use SIZE command to get size info or a dedicated alternative command</param>
        /// <returns>Size in bytes of the file</returns>
        public override string GetFileSize(string fileName, bool useSizeCommand)
        {
            return Convert.ToString(GetFileSize(fileName));
        }

        /// <summary>
        /// Name of files and directories in specific directory in remote (Plain list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>List of files and directories inside the directory</returns>
        public override string[] DirectoryListSimple(string directory)
        {
            return ReadListing(directory, WebRequestMethods.Ftp.ListDirectory);
        }

        /// <summary>
        /// Name of files and directories in specific directory in remote (Detailed list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public override string[] DirectoryListDetailed(string directory)
        {
            return ReadListing(directory, WebRequestMethods.Ftp.ListDirectoryDetails);
        }

        /// <summary>
        /// List of files at specific location in remote (Mirror Specific)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Bare names of the files and directories inside the directory</returns>
        public override string[] GetFileList(string directory)
        {
            // The folder itself is listed (URL ending in "/"), so names come back without the folder path.
            return ReadListing(directory, WebRequestMethods.Ftp.ListDirectory);
        }
    }
}
