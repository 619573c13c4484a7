using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Job 20: the error mail sent after database updates. smtp.gmail.com cannot be reached from here, so a send fails.
    /// </summary>
    [Collection(ScratchPos.Collection)]
    public class MailTests
    {
        const string Warning = "AutoUpdateError mail cannot be sent successfully to TORDARIX. Kindly contact TORDARIX support.";

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Send_WarnsOnlyWhenThereAreErrorsToMail_AndLeavesThemUnmarked(bool errorsToMail)
        {
            Pos.Install();
            if (!errorsToMail)
                Pos.Execute("NPOS", "UPDATE ErrorTracer SET IsMailed = 1");
            Ui ui = new Ui();
            Stopwatch watch = Stopwatch.StartNew();

            ui.Run(() => new AutoUpdateErrorMailSender().Send());

            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30));
            Assert.Equal(errorsToMail, ui.Messages.Contains(Warning));
            Assert.Equal(errorsToMail ? 1 : 0, Pos.Query("NPOS", "SELECT * FROM ErrorTracer WHERE IsMailed = 0").Rows.Count);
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

            Assert.Equal("547,Receipt 1042 could not be posted" + Environment.NewLine + "8152," + Environment.NewLine, new AutoUpdateErrorMailSender().ToCSV(errors));
        }

        [Theory]
        [InlineData("TO=ops@store.example", "ops@store.example")]
        [InlineData("ops@store.example", "ops@store.example")]
        [InlineData(null, "helpdesk@vendor.example")]
        public void Receiver_IsTheFirstLineOfMailsendIni(string line, string receiver)
        {
            string pos = Pos.Install();
            if (line != null)
                File.WriteAllText(Path.Combine(pos, "Mailsend.ini"), line + Environment.NewLine + "TO=second@store.example" + Environment.NewLine);

            AutoUpdateErrorMailSender mailer = new AutoUpdateErrorMailSender();

            Assert.Equal(receiver, typeof(AutoUpdateErrorMailSender).GetField("_receiver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mailer));
        }
    }
}
