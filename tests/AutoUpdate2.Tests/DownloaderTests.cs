/*
 * Exercises the HTTP, FTP and S3 downloaders against servers on the loopback address, checking
 * progress events, sizes, listings, uploads, timeouts and which downloader the factory picks. The
 * HTTP tests start their own HttpListener through Serve, with a handler per test, which lets them
 * shape each response. The FTP and S3 tests use the external servers, and FTP results are compared
 * with the files under tests/mirror. Each test instance gets a new scratch folder in _pos for its
 * local files. The static constructor fills in default S3 settings before any downloader is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AutoUpdate2.Common;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Downloaders against local servers: an HttpListener, vsftpd (tests/ftp/start.sh serving a copy of tests/mirror
    /// on AU2_FTP_PORT, default 2121) and s3rver (tests/s3/start.sh, endpoint AWS_ENDPOINT_URL_S3, default http://127.0.0.1:4568).
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class DownloaderTests
    {
        /// <summary>
        /// Read once, when the class is first used, and passed to the FTP downloaders as their
        /// host.
        /// </summary>
        static readonly string FtpHost = "ftp://127.0.0.1:" + (Environment.GetEnvironmentVariable("AU2_FTP_PORT") ?? "2121");

        /// <summary>
        /// A static constructor runs before any test in the class, so every S3 downloader sees
        /// these settings.
        /// </summary>
        static DownloaderTests()
        {
            // The S3 downloader takes credentials, region and endpoint from the AWS SDK's own settings.
            DefaultEnvironment("AWS_ACCESS_KEY_ID", "S3RVER");
            DefaultEnvironment("AWS_SECRET_ACCESS_KEY", "S3RVER");
            DefaultEnvironment("AWS_REGION", "us-east-1");
            DefaultEnvironment("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:4568");
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own scratch folder. The
        /// ini test writes its file there for the factory to read.
        /// </summary>
        readonly string _pos = ScratchPos.Create();

        static void DefaultEnvironment(string name, string value)
        {
            // Only an unset or empty variable is filled, so values already set in the environment
            // running the tests take precedence.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>
        /// tests/mirror, the files the FTP server serves.
        /// </summary>
        static string Mirror(string relativePath)
        {
            // Walks up from the folder the test assembly runs in until it reaches a folder that
            // holds tests/mirror.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "tests", "mirror")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "tests", "mirror", relativePath);
        }

        static byte[] TestBytes(int length)
        {
            byte[] data = new byte[length];
            // Seeding Random with the length makes the bytes for a given size the same on every
            // run, so a failure can be repeated.
            new Random(length).NextBytes(data);
            return data;
        }

        static List<ProgressEventArgs> DownloadWithProgress(DownloaderBase downloader, string remoteFile, string localFile)
        {
            List<ProgressEventArgs> progress = new List<ProgressEventArgs>();
            // Events are recorded in the order raised, so Last() is the final report.
            downloader.DownloadProgress += (sender, e) => progress.Add(e);
            downloader.Download(remoteFile, localFile, true);
            return progress;
        }

        /// <summary>
        /// An HttpListener on a free loopback port that answers each request on a thread of its own; host is its address.
        /// </summary>
        static HttpListener Serve(Action<HttpListenerContext> answer, out string host)
        {
            // Port 0 makes the system pick a free loopback port. The port is read, then released
            // so the HttpListener can take it.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            host = string.Format("http://127.0.0.1:{0}", ((IPEndPoint)portFinder.LocalEndpoint).Port);
            portFinder.Stop();

            HttpListener listener = new HttpListener();
            // The prefix must end in a slash. Registered on the host root, it takes every path, so
            // the handler answers all requests.
            listener.Prefixes.Add(host + "/");
            listener.Start();
            Thread server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        // A thread per request lets the loop accept the next request while a
                        // handler still runs, as the timeout test's sleeping handler does.
                        new Thread(() =>
                        {
                            try
                            {
                                answer(context);
                                // Closing the response ends it after whatever the handler wrote.
                                // Any error here, such as a client that has disconnected, is
                                // swallowed.
                                context.Response.Close();
                            }
                            catch (Exception)
                            {
                                // The client has gone.
                            }
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception)
                {
                    // Listener stopped.
                }
            });
            // Background threads do not keep the test process alive. Disposing the listener makes
            // GetContext throw, which ends the loop.
            server.IsBackground = true;
            server.Start();
            return listener;
        }

        [Fact]
        public void Http_Download_RaisesProgressUpToAllBytes()
        {
            byte[] data = TestBytes(10000);
            string host;

            // Every request, the GET and DownloaderHTTP's "SIZE", gets the file with its Content-Length.
            using (Serve(context =>
            {
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }, out host))
            {
                string localFile = Path.Combine(_pos, "Updates.lst");
                List<ProgressEventArgs> progress = DownloadWithProgress(new DownloaderHTTP(host, "user", "pass"), "Updates/Updates.lst", localFile);

                // More than one report shows that progress came in steps and not only once at the
                // end.
                Assert.True(progress.Count > 1);
                Assert.Equal(data.Length, progress.Last().BytesToDownload);
                Assert.Equal(data.Length, progress.Last().BytesDownloaded);
                Assert.Equal(data, File.ReadAllBytes(localFile));
            }
        }

        [Fact]
        public void Http_Download_ReadTimeout_ReleasesTheLocalFile()
        {
            string host;
            using (Serve(context =>
            {
                // Announces 10000 bytes but sends 100 and then stalls for 5 seconds, so the
                // downloader's read times out partway through the body.
                context.Response.ContentLength64 = 10000;
                context.Response.OutputStream.Write(TestBytes(100), 0, 100);
                context.Response.OutputStream.Flush();
                Thread.Sleep(5000);
            }, out host))
            {
                string localFile = Path.Combine(_pos, "Updates.lst");
                DownloaderHTTP downloader = new DownloaderHTTP(host, "user", "pass") { ActionTimeout = 1 };

                Assert.ThrowsAny<Exception>(() => downloader.Download("Updates/Updates.lst", localFile, false));
                // Opening with FileShare.None throws if the downloader still holds the partial
                // file, so this shows the file was released after the failure.
                new FileStream(localFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        }

        [Fact]
        public void Http_Upload_SendsTheFileAndReportsTheServersError()
        {
            byte[] data = TestBytes(5000);
            MemoryStream received = new MemoryStream();
            string host, localFile = Path.Combine(_pos, "upload.bin");
            File.WriteAllBytes(localFile, data);
            using (Serve(context =>
            {
                // The body is copied before the status is set, so received holds every uploaded
                // byte. The non-success status makes HttpWebRequest throw a WebException that
                // carries the response.
                context.Request.InputStream.CopyTo(received);
                context.Response.StatusCode = 507;
            }, out host))
            {
                WebException error = Assert.Throws<WebException>(() => new DownloaderHTTP(host, "user", "pass").Upload("Updates/upload.bin", localFile));

                Assert.Equal((HttpStatusCode)507, ((HttpWebResponse)error.Response).StatusCode);
                Assert.Equal(data, received.ToArray());
            }
        }

        [Fact]
        public void Http_GetFileCreatedDateTime_RepeatedCallsEachGetTheDate()
        {
            string host;
            using (Serve(context =>
            {
                // Every request gets the same header. The three calls on one downloader must each
                // return its time, which comes back as local time, hence ToUniversalTime.
                context.Response.Headers.Add("Last-Modified", "Fri, 02 Oct 2026 14:30:00 GMT");
                context.Response.OutputStream.Write(TestBytes(100), 0, 100);
            }, out host))
            {
                DownloaderHTTP downloader = new DownloaderHTTP(host, "user", "pass");

                for (int i = 0; i < 3; i++)
                    Assert.Equal(new DateTime(2026, 10, 2, 14, 30, 0, DateTimeKind.Utc), downloader.GetFileCreatedDateTime("Updates/Updates.lst").Value.ToUniversalTime());
            }
        }

        [Fact]
        public void Http_ListingsOfAnEmptyFolder_AreEmpty()
        {
            string host;
            // An empty response stands for an empty folder. Both listings must return nothing
            // rather than fail.
            using (Serve(context => { }, out host))
            {
                DownloaderHTTP downloader = new DownloaderHTTP(host, "user", "pass");

                Assert.Empty(downloader.DirectoryListSimple("Updates/Empty"));
                Assert.Empty(downloader.DirectoryListDetailed("Updates/Empty"));
            }
        }

        [Fact]
        public void HttpAndFtp_Mirror3_IsRefused()
        {
            // The factory maps Mirror3 to the S3 downloader, and the HTTP and FTP downloaders
            // refuse it.
            Assert.Throws<NotSupportedException>(() => new DownloaderHTTP("http://127.0.0.1", "user", "pass").LoadDownloaderSource(DownloaderBase.DownloadSource.Mirror3));
            Assert.Throws<NotSupportedException>(() => new DownloaderFTP(FtpHost, "anonymous", "au2@tests").LoadDownloaderSource(DownloaderBase.DownloadSource.Mirror3));
        }

        [Fact]
        public void Ftp_Download_RaisesProgressUpToAllBytes()
        {
            string localFile = Path.Combine(_pos, "AutoUpdate.version");
            // The remote path uses backslashes, and the result is compared byte for byte with the
            // mirror copy the FTP server serves.
            List<ProgressEventArgs> progress = DownloadWithProgress(
                new DownloaderFTP(FtpHost, "anonymous", "au2@tests"), "\\Updates\\AutoUpdate\\AutoUpdate.version", localFile);

            byte[] expected = File.ReadAllBytes(Mirror(Path.Combine("Updates", "AutoUpdate", "AutoUpdate.version")));
            Assert.NotEmpty(progress);
            Assert.Equal(expected.Length, progress.Last().BytesToDownload);
            Assert.Equal(expected.Length, progress.Last().BytesDownloaded);
            Assert.Equal(expected, File.ReadAllBytes(localFile));
        }

        [Fact]
        public void Ftp_GetFileSize_IsRemoteLength()
        {
            DownloaderFTP downloader = new DownloaderFTP(FtpHost, "anonymous", "au2@tests");
            long expected = new FileInfo(Mirror(Path.Combine("Updates", "Migration", "001021000_001051100.sql"))).Length;
            // The size comes from the server and must equal the mirror file's length.
            Assert.Equal(expected, downloader.GetFileSize("Updates\\Migration\\001021000_001051100.sql"));
        }

        [Fact]
        public void Ftp_GetFileList_ReturnsBareNames()
        {
            DownloaderFTP downloader = new DownloaderFTP(FtpHost, "anonymous", "au2@tests");
            // Both sides are sorted ordinally because the listing order is not fixed. Names come
            // back without folder paths.
            string[] expected = Directory.GetFiles(Mirror(Path.Combine("Updates", "Migration"))).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            Assert.Equal(expected, downloader.GetFileList("Updates\\Migration").OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void Ftp_IniFile_SetsHostInUseAndRootDirectory()
        {
            // The ini lines are host, user, password and root folder, written into the scratch
            // folder that the factory reads from.
            File.WriteAllLines(Path.Combine(_pos, "NPOSFTP.ini"), new string[] { FtpHost, "anonymous", "au2@tests", "/Updates" });

            DownloaderBase downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.IniFile);

            Assert.Equal(FtpHost, downloader.HostInUse);
            long expected = new FileInfo(Mirror(Path.Combine("Updates", "AutoUpdate", "AutoUpdate.version"))).Length;
            // The relative path resolves under /Updates, the root named in the ini file.
            Assert.Equal(expected, downloader.GetFileSize("\\AutoUpdate\\AutoUpdate.version"));
        }

        [Fact]
        public void S3_UploadThenDownload_RaisesProgressUpToAllBytes()
        {
            byte[] data = TestBytes(10000);
            string uploadFile = Path.Combine(_pos, "upload.bin");
            string localFile = Path.Combine(_pos, "download.bin");
            File.WriteAllBytes(uploadFile, data);
            // A new GUID folder keeps runs from seeing one another's objects on the shared S3
            // server.
            string remoteFile = "\\Tests\\" + Guid.NewGuid().ToString("N") + ".bin";

            DownloaderS3 downloader = new DownloaderS3();
            downloader.Upload(remoteFile, uploadFile);
            List<ProgressEventArgs> progress = DownloadWithProgress(downloader, remoteFile, localFile);

            Assert.True(progress.Count > 1);
            Assert.Equal(data.Length, progress.Last().BytesToDownload);
            Assert.Equal(data.Length, progress.Last().BytesDownloaded);
            Assert.Equal(data, File.ReadAllBytes(localFile));
        }

        [Fact]
        public void S3_GetFileList_ReturnsBareNames()
        {
            string folder = "Tests\\" + Guid.NewGuid().ToString("N");
            string localFile = Path.Combine(_pos, "file.sql");
            File.WriteAllText(localFile, "SELECT 1");
            DownloaderS3 downloader = new DownloaderS3();
            downloader.Upload(folder + "\\001021000_001051100.sql", localFile);
            downloader.Upload(folder + "\\001022000_001051100.sql", localFile);
            // An object in a subfolder shows up in the listing once, as the bare name Sub.
            downloader.Upload(folder + "\\Sub\\other.sql", localFile);

            Assert.Equal(new string[] { "001021000_001051100.sql", "001022000_001051100.sql", "Sub" },
                downloader.GetFileList(folder).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void S3_Mirror3_HostInUseNamesBucket()
        {
            DownloaderBase downloader = DownloadFactory.GetDownloader(DownloaderBase.DownloadSource.Mirror3);

            Assert.IsType<DownloaderS3>(downloader);
            Assert.Equal("s3://tordarix-pos-updates", downloader.HostInUse);
        }
    }
}
