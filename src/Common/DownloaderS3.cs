using System;
using System.IO;
using System.Collections.Generic;
using Amazon.S3;
using Amazon.S3.Model;

namespace AutoUpdate2.Common
{
    /// <summary>
    /// A class that derives from DownloaderBase containing necessary methods and properties for downloading operations from an Amazon S3 bucket (mirror 3).
    /// Credentials, region and service URL come from the AWS SDK's own settings (AWS_ACCESS_KEY_ID, AWS_SECRET_ACCESS_KEY, AWS_REGION, AWS_ENDPOINT_URL_S3).
    /// </summary>
    public class DownloaderS3 : DownloaderBase
    {
        /// <summary>
        /// Triggered when data is uploaded or downloaded successfully.
        /// </summary>
        public override event System.EventHandler<ProgressEventArgs> DownloadProgress;

        /// <summary>
        /// Bucket every remote path is a key of.
        /// </summary>
        string bucket = null;

        /// <summary>
        /// Transfers are copied in 2048-byte chunks.
        /// </summary>
        int bufferSize = 2048;

        /// <summary>
        /// Raise DownloadProgress event
        /// </summary>
        protected void OnDownloadProgress(ProgressEventArgs e)
        {
            if (DownloadProgress != null)
                DownloadProgress(this, e);
        }

        /// <summary>
        /// Sets the bucket
        /// </summary>
        /// <param name="source">Mirror3; the other sources are served by DownloaderFTP and leave the earlier bucket.</param>
        public override void LoadDownloaderSource(DownloadSource source)
        {
            if (source == DownloadSource.Mirror3)
            {
                bucket = "tordarix-pos-updates";
                HostInUse = "s3://" + bucket;
            }
        }

        /// <summary>
        /// Construct a new S3 downloader class with the mirror 3 bucket
        /// </summary>
        public DownloaderS3()
        {
            LoadDownloaderSource(DownloadSource.Mirror3);
            ResponseTimeout = 60;
            ActionTimeout = 60;
        }

        /// <summary>
        /// Client with the current timeouts; path-style addressing, as bucket host names are not available on every endpoint.
        /// </summary>
        AmazonS3Client CreateClient()
        {
            AmazonS3Config config = new AmazonS3Config { ForcePathStyle = true };
            config.Timeout = TimeSpan.FromSeconds(ResponseTimeout);
            config.ReadWriteTimeout = TimeSpan.FromSeconds(ActionTimeout);
            return new AmazonS3Client(config);
        }

        /// <summary>
        /// Key of a remote path: "\" becomes "/", no leading "/".
        /// </summary>
        static string ToKey(string remotePath)
        {
            return remotePath.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// Objects and sub-folders directly under a remote folder, as bare names or, when detailed, as "date size name" lines.
        /// </summary>
        string[] ListFolder(string directory, bool detailed)
        {
            string prefix = ToKey(directory).TrimEnd('/');
            if (prefix.Length > 0)
                prefix = prefix + "/";

            List<string> names = new List<string>();
            using (AmazonS3Client client = CreateClient())
            {
                ListObjectsV2Request request = new ListObjectsV2Request { BucketName = bucket, Prefix = prefix, Delimiter = "/" };
                ListObjectsV2Response response;
                do
                {
                    response = client.ListObjectsV2(request);
                    foreach (string folder in response.CommonPrefixes)
                    {
                        string name = folder.Substring(prefix.Length).TrimEnd('/');
                        names.Add(detailed ? String.Format("{0,-19} {1,12} {2}", "", "<DIR>", name) : name);
                    }
                    foreach (S3Object s3Object in response.S3Objects)
                    {
                        // The folder's own "dir/" key is not an entry of it.
                        if (s3Object.Key == prefix)
                            continue;
                        string name = s3Object.Key.Substring(prefix.Length);
                        names.Add(detailed ? String.Format("{0:yyyy-MM-dd HH:mm:ss} {1,12} {2}", s3Object.LastModified, s3Object.Size, name) : name);
                    }
                    request.ContinuationToken = response.NextContinuationToken;
                } while (response.IsTruncated);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Download a file from remote to local
        /// </summary>
        /// <param name="remoteFile">Remote file name to download (including relative path from downloader destinations root directory)</param>
        /// <param name="localFile">Local file path to save the file.</param>
        /// <param name="raiseProgress">If true then DownloadProgress event is raised several times as downloading proceeds.</param>
        public override void Download(string remoteFile, string localFile, bool raiseProgress)
        {
            using (AmazonS3Client client = CreateClient())
            using (GetObjectResponse response = client.GetObject(bucket, ToKey(remoteFile)))
            using (Stream s3Stream = response.ResponseStream)
            using (FileStream saveStream = new FileStream(localFile, FileMode.Create))
            {
                long bytesToDownload = raiseProgress ? response.ContentLength : 0;
                long bytesDownloaded = 0;
                byte[] buffer = new byte[bufferSize];
                int size;
                while ((size = s3Stream.Read(buffer, 0, bufferSize)) > 0)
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
            using (AmazonS3Client client = CreateClient())
            {
                client.PutObject(new PutObjectRequest { BucketName = bucket, Key = ToKey(remoteFile), FilePath = localFile, UseChunkEncoding = false });
            }
        }

        /// <summary>
        /// Delete a file from remote
        /// </summary>
        /// <param name="deleteFile">Remote file name to delete (including relative path from downloader destinations root directory)</param>
        public override void Delete(string deleteFile)
        {
            using (AmazonS3Client client = CreateClient())
            {
                client.DeleteObject(bucket, ToKey(deleteFile));
            }
        }

        /// <summary>
        /// Rename a file at remote
        /// </summary>
        /// <param name="currentFileNameAndPath">Existing remote file name to rename (including relative path from downloader destinations root directory)</param>
        /// <param name="newFileName">New remote file name to rename (in the same folder)</param>
        public override void Rename(string currentFileNameAndPath, string newFileName)
        {
            string key = ToKey(currentFileNameAndPath);
            string newKey = key.Substring(0, key.LastIndexOf('/') + 1) + ToKey(newFileName);
            using (AmazonS3Client client = CreateClient())
            {
                client.CopyObject(bucket, key, bucket, newKey);
                client.DeleteObject(bucket, key);
            }
        }

        /// <summary>
        /// Creates new directory at remote
        /// </summary>
        /// <param name="newDirectory">Remote directory to create (including relative path from downloader destinations root directory)</param>
        public override void CreateDirectory(string newDirectory)
        {
            using (AmazonS3Client client = CreateClient())
            {
                client.PutObject(new PutObjectRequest { BucketName = bucket, Key = ToKey(newDirectory).TrimEnd('/') + "/", ContentBody = string.Empty, UseChunkEncoding = false });
            }
        }

        /// <summary>
        /// Get the date and time a remote file was created
        /// </summary>
        /// <param name="fileName">Remote file name to get info about (including relative path from downloader destinations root directory)</param>
        /// <returns>File created date and time nullable if file does not exists.</returns>
        public override DateTime? GetFileCreatedDateTime(string fileName)
        {
            using (AmazonS3Client client = CreateClient())
            {
                return client.GetObjectMetadata(bucket, ToKey(fileName)).LastModified;
            }
        }

        /// <summary>
        /// Get the size of a remote file
        /// </summary>
        /// <param name="fileName">Remote file name to get size of (including relative path from downloader destinations root directory)</param>
        /// <returns>Size in bytes of the file</returns>
        public override long GetFileSize(string fileName)
        {
            using (AmazonS3Client client = CreateClient())
            {
                return client.GetObjectMetadata(bucket, ToKey(fileName)).ContentLength;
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
            return ListFolder(directory, false);
        }

        /// <summary>
        /// Name of files and directories in specific directory in remote (Detailed list)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Detailed list of files and directories inside the directory</returns>
        public override string[] DirectoryListDetailed(string directory)
        {
            return ListFolder(directory, true);
        }

        /// <summary>
        /// List of files at specific location in remote (Mirror Specific)
        /// </summary>
        /// <param name="directory">Remote directory to get list (including relative path from downloader destinations root directory)</param>
        /// <returns>Bare names of the files and directories inside the directory</returns>
        public override string[] GetFileList(string directory)
        {
            return ListFolder(directory, false);
        }
    }
}
