using System;
using System.IO;
using System.Net;
using System.Collections;

namespace AutoUpdate2
{
    /// <summary>
    /// A class that derives from DownloaderBase containing necessary methods and properties for downloading operations through a HTTP Protocol
    /// </summary>
    public class DownloaderHTTP : DownloaderBase
    {
        /// <summary>
        /// Triggered when data is uploaded or downloaded successfully.
        /// </summary>
        public override event System.EventHandler<ProgressEventArgs> DownloadProgress;

        /// <summary>
        /// These hide the base class fields of the same names; every request here is built from
        /// these, not from the base copies.
        /// </summary>
        string host = null;
        string user = null;
        string pass = null;

        /// <summary>
        /// Each operation overwrites these shared fields, so one instance must not run two
        /// operations at once.
        /// </summary>
        System.Net.HttpWebRequest _HttpRequest = null;
        System.Net.HttpWebResponse _HttpResponse = null;
        Stream _HttpStream = null;

        /// <summary>
        /// Transfers are copied in 2048-byte chunks, so a 10,000-byte file takes five reads.
        /// </summary>
        int bufferSize = 2048;
        /// <summary>
        /// When set, every remote path becomes host/rootDirectory/path; otherwise it is host/path.
        /// </summary>
        string rootDirectory=null;

        /// <summary>
        /// Raise DownloadProgress event
        /// </summary>
        protected void OnDownloadProgress(ProgressEventArgs e)
        {
            // Checks for subscribers because raising an event with none attached would throw a
            // NullReferenceException.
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
                host = "http://mirror1.vendor.example";
                HostInUse = host;
                user = "<MIRROR1_USER>";
                pass = "<MIRROR1_PASSWORD>";
            }
            if (source == DownloadSource.Mirror2)
            {
                host = "http://mirror2.vendor.example";
                HostInUse = host;
                user = "<MIRROR2_USER>";
                pass = "<MIRROR2_PASSWORD>";
            }
            if (source == DownloadSource.IniFile)
            {
                //Try getting detail from "NPOSFTP.ini" file placed in the application path.
                String fileName = Path.Combine(AppContext.ApplicationPath, "NPOSFTP.ini");
                // Lines are trimmed as they are read, so surrounding spaces in the ini file are
                // ignored.
                ArrayList sList = new ArrayList();
                string s = string.Empty;
                if (File.Exists(fileName))
                {
                    using (StreamReader sr = new StreamReader(fileName))
                    {
                        while ((s = sr.ReadLine()) != null)
                            sList.Add(s.Trim());
                    }
                    // The file needs at least three lines (host, user, password); with fewer, the
                    // earlier values stay in place with no message.
                    if (sList.Count >= 3)
                    {
                        host = Convert.ToString(sList[0]);
                        user = Convert.ToString(sList[1]);
                        pass = Convert.ToString(sList[2]);

                        // A fourth line is the root directory.
                        if (sList.Count >= 4)
                        {
                            rootDirectory = Convert.ToString(sList[3]);
                        }
                    }
                }
                else
                {
                    // Only a message is shown; the method returns normally and the earlier
                    // settings stay in use.
                    Program.ShowMessage(String.Format("Required NPOSFTP.ini file not found in {0}", AppContext.ApplicationPath),System.Windows.Forms.MessageBoxIcon.Error) ;
                }

            }
        }

        /// <summary>
        /// Constructor with host, user and password
        /// </summary>
        /// <param name="hostIP">FTP host IP.</param>
        /// <param name="userName">User name for the FTP connection.</param>
        /// <param name="password">Password for the FTP connection.</param>
        public DownloaderHTTP(string hostIP, string userName,string password)
        {
            host = hostIP;
            user = userName;
            pass = password;
            // Both timeouts are in seconds and multiplied by 1000 where requests are built, so 60
            // becomes 60000 ms.
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }
        
        /// <summary>
        /// Construct a new HTTP downloader class with defult host, user and passowrd  
        /// </summary>
        public DownloaderHTTP()
        {
            // The default constructor always starts with Mirror1; callers switch source afterwards
            // with LoadDownloaderSource.
            LoadDownloaderSource(DownloadSource.Mirror1);
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }

        /// <summary>
        /// Download a file from remote to local
        /// </summary>
        /// <param name="remoteFile">Remote file name to download (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to save the file.</param>
        /// <param name="raiseProgress">If true then DownloadProgress event is raised several times as downloading proceeds.</param>
        public override void Download(string remoteFile, string localFile, bool raiseProgress)
        {
            long maxVal = 0; //Initialize default value
            // The size is fetched with a separate request before the download, and only when
            // progress is wanted; otherwise progress totals stay 0.
            if (raiseProgress)
                maxVal = GetFileSize(remoteFile);
            try
            {
                
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, remoteFile));
                else
                this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + remoteFile);
                // Timeout covers obtaining the response, while ReadWriteTimeout and ReadTimeout
                // cover each read of the body.
                this._HttpRequest.Timeout = ResponseTimeout * 1000;
                this._HttpRequest.ReadWriteTimeout = ActionTimeout * 1000;
                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "GET";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpStream = this._HttpResponse.GetResponseStream();
                if (_HttpStream.CanTimeout)
                    this._HttpStream.ReadTimeout = ActionTimeout * 1000;
                // FileMode.Create truncates an existing local file, so a failed download leaves a
                // partial file in its place.
                FileStream saveStream = new FileStream(localFile, FileMode.Create);
                byte[] buffer = new byte[bufferSize];
               
                long bytesToDownload = maxVal;
                long bytesDownloaded = 0;
                try
                {
                    // The first chunk is read before the loop, so the loop writes the current chunk
                    // and then reads the next; a read of 0 ends it.
                    int size = _HttpStream.Read(buffer, 0, bufferSize);
                    while (size > 0)
                    {
                        saveStream.Write(buffer, 0, size);
                        size = _HttpStream.Read(buffer, 0, bufferSize);
                        
                        if (raiseProgress)
                        {
                            // Progress comes from the local file length rather than a running
                            // counter, so it reports bytes written so far.
                            bytesDownloaded = saveStream.Length;
                            OnDownloadProgress(new ProgressEventArgs(bytesToDownload, bytesDownloaded, remoteFile));
                        }
                    }
                }
                catch (Exception )
                {
                    
                    throw;
                }
                finally
                {
                    saveStream.Close();
                    this._HttpStream.Close();
                    this._HttpResponse.Close();
                }
                this._HttpRequest = null;
            }
            catch (Exception ex)
            {
                
                // "throw ex" resets the stack trace to this line, unlike the bare "throw" used in
                // the other methods.
                throw ex;
            }
        }

        /// <summary>
        /// Upload a file from local to remote
        /// </summary>
        /// <param name="remoteFile">Remote file path to upload the file (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to upload to remote </param>
        public override void Upload(string remoteFile, string localFile)
        {
            try
            {
                
                if(!string.IsNullOrEmpty(rootDirectory))
                this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, remoteFile));
                else
                this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + remoteFile);

                this._HttpRequest.Timeout = ResponseTimeout * 1000;
                this._HttpRequest.ReadWriteTimeout = ActionTimeout * 1000;
                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                // STOR is an FTP verb; the request object is still cast to HttpWebRequest, so this
                // depends on the URL scheme the host uses.
                this._HttpRequest.Method = "STOR";
                this._HttpStream = this._HttpRequest.GetRequestStream();
                if (_HttpStream.CanTimeout)
                    _HttpStream.WriteTimeout = ActionTimeout * 1000;
                // FileMode.Open throws if the local file does not exist, before any data is sent.
                FileStream loadStream = new FileStream(localFile, FileMode.Open);
                byte[] buffer = new byte[bufferSize];
                int size = loadStream.Read(buffer, 0, bufferSize);
               
                try
                {
                    // The loop ends when Read returns 0 at end of file; each chunk is written only
                    // after it has been read.
                    while (size != 0)
                    {
                        _HttpStream.Write(buffer, 0, size);
                        size = loadStream.Read(buffer, 0, bufferSize);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    loadStream.Close();
                    _HttpStream.Close();
                }
                // The response shows whether the server took the file.
                _HttpRequest.GetResponse().Close();
                _HttpRequest = null;
            }
            catch (Exception)
            {
                
                throw;
            }

        }

        /// <summary>
        /// Delete a file from remote
        /// </summary>
        /// <param name="deleteFile">Remote file name to delete (including relative path from downloader destinations root directory)</param>
        public override void Delete(string deleteFile)
        {
             try
            {
               
                 if(!string.IsNullOrEmpty(rootDirectory))
                 this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, deleteFile));
                 else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + deleteFile);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                // DELE, RENAME, MKD, MDTM, SIZE, NLST and LIST are FTP command names placed
                // directly in the Method property.
                this._HttpRequest.Method = "DELE";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpResponse.Close();
                this._HttpRequest = null;
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Rename a file at remote
        /// </summary>
        /// <param name="currentFileNameAndPath">Existing remote file name to rename (including relative path from downloader destinations root directory)</param>
        /// <param name="newFileName">New remote file name to rename</param>
        public override void Rename(string currentFileNameAndPath, string newFileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, currentFileNameAndPath));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + currentFileNameAndPath);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                // newFileName is never applied to the request, so the request carries no target
                // name.
                this._HttpRequest.Method = "RENAME";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpResponse.Close();
                this._HttpRequest = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates new directory at remote
        /// </summary>
        /// <param name="newDirectory">Remote directory to create (including relative path from downloader destinations root directory)</param>
        public override void CreateDirectory(string newDirectory)
        {
            try
            {
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, newDirectory));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + newDirectory);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "MKD";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpResponse.Close();
                this._HttpRequest = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the date and time a remote file was created
        /// </summary>
        /// <param name="fileName">Remote file name to get info about (including relative path from downloader destinations root directory)</param>
        /// <returns>File created date and time nullable if file does not exists.</returns>
        public override DateTime? GetFileCreatedDateTime(string fileName)
        {
            try
            {

                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, fileName));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + fileName);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "MDTM";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                DateTime lastModified = _HttpResponse.LastModified;
                this._HttpResponse.Close();
                this._HttpRequest = null;
                return lastModified;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <returns>Size in bytes of the file</returns>
        public override long GetFileSize(string fileName)
        {
            try
            {

                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, fileName));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + fileName);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "SIZE";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                // The size is whatever ContentLength the response reports; -1 means the response
                // gave no length.
                long size = this._HttpResponse.ContentLength;
                this._HttpResponse.Close();
                this._HttpRequest = null;
                return size;
            }
            catch (Exception ex)
            {
                
                throw ex;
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
            try
            {
              
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, fileName));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + fileName);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "SIZE";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpStream = this._HttpResponse.GetResponseStream();
                StreamReader sr = new StreamReader(_HttpStream);
                string s = null;
                try
                {
                    // ReadToEnd takes everything on the first pass, so the loop body runs at most
                    // once; s stays null when the body is empty.
                    while (sr.Peek() != -1)
                    {
                        s = sr.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                sr.Close();
                _HttpStream.Close();
                _HttpResponse.Close();
                _HttpRequest = null;
                return s;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Name of files and directories in specific directory in remote (Plain list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>List of files and directories inside the directory</returns>
        public override string[] DirectoryListSimple(string directory)
        {
            try
            {
                
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, directory));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + directory);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "NLST";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpStream = this._HttpResponse.GetResponseStream();
                StreamReader sr = new StreamReader(_HttpStream);
                string s = null;
                try
                {
                    while (sr.Peek() != -1)
                    {
                        // Each line gets a trailing "|", so splitting afterwards yields a final
                        // empty entry; "a|b|" gives three elements.
                        s = s + sr.ReadLine() + "|";
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                sr.Close();
                _HttpStream.Close();
                _HttpResponse.Close();
                _HttpRequest = null;
                try
                {
                    // An empty listing gives no entries.
                    if (s == null)
                        return new string[0];
                    String[] sa = s.Split("|".ToCharArray());
                    return sa;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Name of files and directories in specific directory in remote (Detailed list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public override string[] DirectoryListDetailed(string directory)
        {
            try
            {

                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, directory));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + directory);

                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                this._HttpRequest.KeepAlive = true;
                this._HttpRequest.Method = "LIST";
                this._HttpResponse = (HttpWebResponse)_HttpRequest.GetResponse();
                this._HttpStream = this._HttpResponse.GetResponseStream();
                StreamReader sr = new StreamReader(_HttpStream);
                string s = null;
                try
                {
                    while (sr.Peek() != -1)
                    {
                        s = s + sr.ReadLine() + "|";
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                sr.Close();
                _HttpStream.Close();
                _HttpResponse.Close();
                _HttpRequest = null;
                try
                {
                    // Split on "|" also breaks any entry whose own text contains "|".
                    if (s == null)
                        return new string[0];
                    String[] sa = s.Split("|".ToCharArray());
                    return sa;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// List of files at specific location in remote (Mirror Specific)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public override string[] GetFileList(string directory)
        {
            string[] downloadFiles=null;
            try
            {
                if (!string.IsNullOrEmpty(rootDirectory))
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(String.Format(this.host + "/{0}/{1}", rootDirectory, directory));
                else
                    this._HttpRequest = (HttpWebRequest)WebRequest.Create(this.host + "/" + directory);
                // Unlike the other methods, this one sets neither KeepAlive nor the shared
                // response field; it uses a local response instead.
                this._HttpRequest.Method = "NLST";
                this._HttpRequest.Credentials = new NetworkCredential(this.user, this.pass);
                using (HttpWebResponse responseCheck = (HttpWebResponse)_HttpRequest.GetResponse())
                using (StreamReader readerCheck = new StreamReader(responseCheck.GetResponseStream()))
                {
                    string temp=readerCheck.ReadToEnd();
                    // Only CRLF separates entries and empty ones are dropped, so an empty directory
                    // gives an empty array; "a\r\nb\r\n" gives two names.
                    downloadFiles = temp.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception ex)
            {
                // The stack trace is reset here as in Download.
                throw ex;
            }
            return downloadFiles;
        }
    }
}
