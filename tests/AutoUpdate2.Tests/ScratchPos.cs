using System;
using System.IO;
using System.Reflection;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// A scratch POS folder: minimal VeldeBex.Config, working directory and AppContext paths pointing at it.
    /// </summary>
    public static class ScratchPos
    {
        /// <summary>
        /// Tests that change the working directory or AppContext share this collection, so they never run at the same time.
        /// </summary>
        public const string Collection = "Scratch POS folder";

        // The connection strings are never opened while the scheduler service is not registered; when it is,
        // the web database lookup fails fast on port 1 and falls back to WEBDB.
        const string Config =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings>
    <add key=""CommandTimeout"" value=""30"" />
  </appSettings>
  <connectionStrings>
    <add name=""POSLiteSQL"" connectionString=""Data Source=127.0.0.1,1;Initial Catalog=NPOS;User ID=sa;Password=x;Connect Timeout=1"" providerName=""System.Data.SqlClient"" />
    <add name=""WEBDB"" connectionString=""Data Source=127.0.0.1,1;Initial Catalog=WEB;User ID=sa;Password=x;Connect Timeout=1"" providerName=""System.Data.SqlClient"" />
  </connectionStrings>
</configuration>
";

        /// <summary>
        /// Creates a new scratch folder, makes it the working directory and the application and log path, and returns it.
        /// </summary>
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), "au2-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "VeldeBex.Config"), Config);
            Directory.SetCurrentDirectory(path);
            ReloadConfiguration();
            AppContext.ApplicationPath = path;
            AppContext.ApplicationLogPath = path;
            AppContext.ApplicationLogFileName = "AutoUpdate";
            return path;
        }

        /// <summary>
        /// Makes AppContext open VeldeBex.Config of the working directory again.
        /// </summary>
        public static void ReloadConfiguration()
        {
            typeof(AppContext).GetField("_currentConfiguration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
