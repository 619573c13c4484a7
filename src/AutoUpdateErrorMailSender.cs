/*
 * Builds and sends one plain-text mail listing the auto-update errors held by
 * AutoUpdateDataAccess. The constructor sets up the SMTP client and works out the receiver from
 * Mailsend.ini, or from a fixed address when that file is absent. Send reads the error table, site
 * name and version, turns the rows into text with ToCSV, sends the mail and then updates the mail
 * status. Any failure is logged and shown to the user instead of being thrown to the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Windows.Forms;
using System.Data;
using System.IO;
using AutoUpdate2.SQL;


namespace AutoUpdate2
{
    /// <summary>
    /// Used to send auto update error mail to the support mail id.
    /// </summary>
    public class AutoUpdateErrorMailSender
    {
        System.Net.Mail.SmtpClient _client;
        String _sender;
        String _receiver;
        String mailBody;
        string parentName;
        string siteName;
        string version;

        private string errorFile = Logger.LogFilePath;

        public AutoUpdateErrorMailSender()
        {
            
            _client = new SmtpClient();
            _client.Host = "smtp.gmail.com";
            _client.Port = 587;
            _client.EnableSsl = true;
            _client.Credentials = new System.Net.NetworkCredential() { UserName = "autoupdate.support@vendor.example", Password = "<SMTP_PASSWORD>" };
            // This short timeout applies only until Send raises it to 300000 ms (five minutes)
            // just before sending.
            _client.Timeout = 100;

            _sender = "autoupdate.support@vendor.example";

            // Only the first line of Mailsend.ini is read, and everything after the first "TO="
            // becomes the receiver; a line without "TO=" is the receiver as it stands.
            var filePath = Path.Combine(AppContext.ApplicationPath, "Mailsend.ini");
            if (File.Exists(filePath))
            {
                var fileContents = File.ReadAllLines(filePath);
                // An existing but empty file leaves _receiver null, so Send stops at its
                // configuration check.
                if (fileContents.Length > 0)
                {
                    int toIndex = fileContents[0].IndexOf("TO=");
                    _receiver = toIndex >= 0 ? fileContents[0].Substring(toIndex + 3) : fileContents[0];
                }
            }
            else
            {
                _receiver = "helpdesk@vendor.example";
            }
        }
        public void Send()
        {
            try
            {
                // The exception thrown here is caught below, so a missing sender or receiver ends
                // in a log entry and a warning message.
                if (string.IsNullOrEmpty(_sender) || string.IsNullOrEmpty(_receiver))
                    throw new Exception("Sender and reciever not properly configured for sending backup error mail.");

                MailMessage mail = new MailMessage(_sender, _receiver);
                AutoUpdateDataAccess autoupdateDA = new AutoUpdateDataAccess();
                DataSet ds = autoupdateDA.GetErrorList();
                DataTable dt = ds.Tables[0];

                autoupdateDA.GetSiteName(out parentName, out siteName);

                version = autoupdateDA.GetVersion();

                // With no error rows, no mail is sent and the mail status is left unchanged.
                if (dt.Rows.Count > 0)
                {
                    mailBody = "Site Name: " + siteName + Environment.NewLine + "Version: " + version + Environment.NewLine + Environment.NewLine + "Following are the errors: " + Environment.NewLine + Environment.NewLine + ToCSV(dt);
                    mail.Subject = parentName + " - AutoUpdate has encountered some errors ";
                    mail.Body = mailBody;
                    _client.Timeout = 300000;
                    _client.Send(mail);
                    Logger.LogToFile("Mail sent successfully.");
                    // This runs only after _client.Send returns, so a failed send leaves the
                    // status as it was.
                    autoupdateDA.UpdateMailStatus();

                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Program.ShowMessage("AutoUpdateError mail cannot be sent successfully to TORDARIX. Kindly contact TORDARIX support.", MessageBoxIcon.Warning);
            }
    }


        /// <summary>
        /// Writes one line per row with the row's values joined by commas, so a row (5, "Timeout")
        /// becomes "5,Timeout". A DBNull value becomes an empty field. On an exception it logs the
        /// error and returns null.
        /// </summary>
        public string ToCSV(DataTable dt)
        {
            try {
                StringBuilder sb = new StringBuilder();

                foreach (DataRow row in dt.Rows)
                {
                    string[] fields = row.ItemArray.Select(field => field.ToString()).ToArray();

                    sb.AppendLine(string.Join(",", fields));
                }
                // Send builds the full body from this result and then assigns it to mailBody,
                // replacing this value.
                mailBody = sb.ToString();
                return mailBody;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
             
        }
    }
}
