/*
 * Checks how VersionManager reads and writes NPOS.version in a scratch folder from
 * ScratchPos.Create. A missing file or a blank first line raises an exception with a fixed
 * message, and reading returns only the first line. Writing without a path needs the file to exist
 * already, while writing with a path creates it.
 */
using System;
using System.IO;
using Xunit;

namespace AutoUpdate2.Tests
{
    [Collection(ScratchPos.Collection)]
    public class VersionManagerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own scratch folder;
        /// the tests never pass that folder to the read methods and rely on them finding the file
        /// there.
        /// </summary>
        readonly string _pos = ScratchPos.Create();
        readonly VersionManager _versionManager = new VersionManager();

        string VersionFile
        {
            get { return Path.Combine(_pos, "NPOS.version"); }
        }

        [Fact]
        public void GetSoftwareVersion_MissingFile_Throws()
        {
            Exception ex = Assert.Throws<Exception>(() => _versionManager.GetSoftwareVersion());
            Assert.Equal("TORDARIX POS software version information not found.", ex.Message);
        }

        [Fact]
        public void GetSoftwareVersion_EmptyFirstLine_Throws()
        {
            // A blank first line counts as damaged even though a valid version follows it.
            File.WriteAllText(VersionFile, "\r\n001051100\r\n");
            Exception ex = Assert.Throws<Exception>(() => _versionManager.GetSoftwareVersion());
            Assert.Equal("TORDARIX POS software version information is damaged.", ex.Message);
        }

        [Fact]
        public void GetSoftwareVersion_ReturnsFirstLine()
        {
            File.WriteAllText(VersionFile, "001051100\r\n001000000\r\n");
            Assert.Equal("001051100", _versionManager.GetSoftwareVersion());
        }

        [Fact]
        public void WriteSWVersion_MissingFile_ThrowsAndCreatesNothing()
        {
            // Without a path the write refuses to create the file.
            Exception ex = Assert.Throws<Exception>(() => _versionManager.WriteSWVersion("001052000"));
            Assert.Equal("TORDARIX POS software version information not found.", ex.Message);
            Assert.False(File.Exists(VersionFile));
        }

        [Fact]
        public void WriteSWVersion_ExistingFile_IsReadBack()
        {
            File.WriteAllText(VersionFile, "001051100\r\n");
            _versionManager.WriteSWVersion("001052000");
            Assert.Equal("001052000", _versionManager.GetSoftwareVersion());
        }

        [Fact]
        public void WriteSWVersion_WithPath_CreatesFile()
        {
            // With an explicit path the write creates the missing file, which the read without a
            // path then finds.
            _versionManager.WriteSWVersion("001052000", VersionFile);
            Assert.Equal("001052000", _versionManager.GetSoftwareVersion());
        }
    }
}
