/*
 * Tests the job that mails database update errors. Each test installs a fresh POS through
 * Pos.Install. It then runs AutoUpdateErrorMailSender and checks three things: the mail files that
 * appear in the mail folder, the entries in ui.Messages, and the IsMailed flags in ErrorTracer.
 * Send lists the folder before the run, so it returns only the files that run created. The CSV
 * format is checked by calling ToCSV directly. The receiver is checked by reading a private field
 * through reflection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Job 20: the error mail sent after database updates, received by the mail stand-in (stubs/mail) in $AU2_STATE/mail.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class MailTests
    {
        /// <summary>
        /// The Warning check is an exact equality against the sender's message, so the two texts
        /// must change together.
        /// </summary>
        const string Warning = "AutoUpdateError mail cannot be sent successfully to TORDARIX. Kindly contact TORDARIX support.";

        /// <summary>
        /// When AU2_STATE is unset this falls back to /tmp/autoupdate2, the same default that Pos
        /// uses for FtpRoot.
        /// </summary>
        static readonly string MailFolder = Path.Combine(Environment.GetEnvironmentVariable("AU2_STATE") ?? "/tmp/autoupdate2", "mail");

        static string[] Send(Ui ui)
        {
            // This listing is taken before the run so that Except can drop every file already
            // present.
            string[] before = Directory.GetFiles(MailFolder);
            ui.Run(() => new AutoUpdateErrorMailSender().Send());
            // A new mail whose file name matches an older file would not be returned.
            return Directory.GetFiles(MailFolder).Except(before).ToArray();
        }

        [Fact]
        public void Send_MailsTheUnmailedErrorsToTheReceiver_ThenMarksThemMailed()
        {
            Pos.Install();
            Ui ui = new Ui();

            // Assert.Single fails unless the run created exactly one mail file.
            string mail = File.ReadAllText(Assert.Single(Send(ui)));

            Assert.Empty(ui.Messages);
            Assert.Contains("To: helpdesk@vendor.example", mail);
            Assert.Contains("Site Name: Main Street", mail);
            Assert.Contains("Version: 001110000", mail);
            Assert.Contains("547,Receipt 1042 could not be posted,", mail);
            // After a send, no row may still have IsMailed = 0.
            Assert.Equal(0, Pos.Query("NPOS", "SELECT * FROM ErrorTracer WHERE IsMailed = 0").Rows.Count);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Send_MailsNothing_WithoutErrors_OrWithoutAReceiver(bool emptyMailsendIni)
        {
            // The false case marks every error mailed, so nothing is pending. The true case leaves
            // the errors pending but blanks Mailsend.ini, so there is no receiver.
            string pos = Pos.Install();
            if (emptyMailsendIni)
                File.WriteAllText(Path.Combine(pos, "Mailsend.ini"), "");
            else
                Pos.Execute("NPOS", "UPDATE ErrorTracer SET IsMailed = 1");
            Ui ui = new Ui();

            Assert.Empty(Send(ui));

            // Only the empty Mailsend.ini case must show Warning. With no pending errors the
            // sender shows nothing at all.
            Assert.Equal(emptyMailsendIni, ui.Messages.Contains(Warning));
            // Without a receiver, the seeded unmailed row must stay unmailed. The expected count
            // of 1 means the seed holds exactly one pending error.
            Assert.Equal(emptyMailsendIni ? 1 : 0, Pos.Query("NPOS", "SELECT * FROM ErrorTracer WHERE IsMailed = 0").Rows.Count);
        }

        [Fact]
        public void ToCSV_JoinsEachRowWithCommas_NullsEmpty()
        {
            Pos.Install();
            DataTable errors = new DataTable();
            errors.Columns.Add("vErrorNumber", typeof(int));
            errors.Columns.Add("vErrorMsg", typeof(string));
            errors.Rows.Add(547, "Receipt 1042 could not be posted");
            errors.Rows.Add(8152, DBNull.Value);

            // Each row becomes its values joined by commas, followed by Environment.NewLine.
            // DBNull becomes an empty field, so the row (8152, null) gives "8152," plus a newline.
            Assert.Equal("547,Receipt 1042 could not be posted" + Environment.NewLine + "8152," + Environment.NewLine, new AutoUpdateErrorMailSender().ToCSV(errors));
        }

        [Theory]
        [InlineData("TO=ops@store.example", "ops@store.example")]
        [InlineData("ops@store.example", "ops@store.example")]
        [InlineData(null, "helpdesk@vendor.example")]
        public void Receiver_IsTheFirstLineOfMailsendIni(string line, string receiver)
        {
            string pos = Pos.Install();
            // A null line keeps the Mailsend.ini from Install. A non-null line writes that line
            // first, followed by a second TO= line that must be ignored.
            if (line != null)
                File.WriteAllText(Path.Combine(pos, "Mailsend.ini"), line + Environment.NewLine + "TO=second@store.example" + Environment.NewLine);

            AutoUpdateErrorMailSender mailer = new AutoUpdateErrorMailSender();

            // Reads the private _receiver field, so renaming that field breaks this test. The
            // cases show that a "TO=" prefix is stripped, a bare line is kept as it is, and only
            // the first line counts.
            Assert.Equal(receiver, typeof(AutoUpdateErrorMailSender).GetField("_receiver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mailer));
        }
    }
}
