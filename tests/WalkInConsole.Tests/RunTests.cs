/*
 * Integration tests that seed a MySQL-compatible database with contacts, each with one old
 * enquiry, then run WalkInConsole.exe under mono and check the BrokerEnquiry rows and the day's
 * log files. xUnit builds a new instance for each test, so the constructor clears both tables and
 * the Logs folder before every test. The connection string is read from the console's own config,
 * so the tests and the program use the same database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

namespace WalkInConsole.Tests
{
    // Runs WalkInConsole.exe as users run it (mono, MONO_IOMAP=all) on contacts inserted here, with or
    // without the partner API stand-in. One class, so that no two runs share the database at once.
    public class RunTests
    {
        /// <summary>
        /// Swaps tests/WalkInConsole.Tests for src/WalkInConsole in the test output path, so both
        /// projects must build into the same layout below those folders, e.g.
        /// tests/WalkInConsole.Tests/bin/Debug becomes src/WalkInConsole/bin/Debug.
        /// </summary>
        static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "WalkInConsole.Tests"), Path.Combine("src", "WalkInConsole"));
        /// <summary>
        /// Five levels above the exe folder is taken as the repository root, where
        /// stubs/partner-api/server.py is found.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(ExeDir, "../../../../.."));
        static readonly string ConnectionString = ConfigurationManager.OpenExeConfiguration(Path.Combine(ExeDir, "WalkInConsole.exe"))
            .ConnectionStrings.ConnectionStrings["godrejcpmsConnectionString"].ConnectionString;
        // Program logs this line for both Start and End.
        const string Marker = "\t \t===========================================================================";

        public RunTests()
        {
            Sql("DELETE FROM EmpanelmentContact; DELETE FROM BrokerEnquiry");
            foreach (string file in Directory.GetFiles(Path.Combine(ExeDir, "Logs")))
                File.Delete(file);
        }

        [Fact]
        public void RunReplacesTheEnquiriesOfEachContactWithAPan()
        {
            AddContact("1", "ABCDE1234F", "OLD1");
            AddContact("2", "", "OLD2");

            string log = Run(true);

            // Contact 1's OLD1 row is replaced by two API enquiries stored with EmplID E1.
            // CONCAT_WS skips NULLs, so each "-" is a stored value. Contact 2, with an empty PAN,
            // keeps its old row.
            Assert.Equal(new[] { "E1|a0E001|ENQ-1001|-|-|-", "E1|a0E002|ENQ-1002|-|-|-" }, Enquiries("1"));
            Assert.Equal(new[] { "E2|OLD2" }, Enquiries("2"));
            Assert.Equal("", ReadLog("PAN_FAILED_"));
            Assert.Contains("\t2/2", log);
            Assert.Equal(2, Regex.Matches(log, Marker).Count);
        }

        [Fact]
        public void RunStopsBeforeAnyContactWithoutAToken()
        {
            AddContact("1", "ABCDE1234F", "OLD1");

            string log = Run(false);

            Assert.Contains("Failed to obtain authentication token.", log);
            // A single marker means the Start line was written but not the End line, so the run
            // stopped early.
            Assert.Single(Regex.Matches(log, Marker));
            Assert.Equal(new[] { "E1|OLD1" }, Enquiries("1"));
        }

        [Fact]
        public void ContactWhosePanIsRefusedIsLoggedAsFailedAndKeepsItsEnquiries()
        {
            AddContact("1", "BAD", "OLD1");
            AddContact("2", "PQRST6789K", "OLD2");

            Run(true);

            Assert.Equal("BAD" + Environment.NewLine, ReadLog("PAN_FAILED_"));
            Assert.Equal(new[] { "E1|OLD1" }, Enquiries("1"));
            // Contact 2 still gets new enquiries, so a refused PAN does not stop later contacts
            // from being processed.
            Assert.Equal(3, Enquiries("2").Count);
        }

        [Fact]
        public void RunLogsTheDatabaseErrorWhenTheDatabaseIsUnreachable()
        {
            string config = Path.Combine(ExeDir, "WalkInConsole.exe.config");
            string text = File.ReadAllText(config);
            // Nothing listens on port 1, so opening the connection fails.
            File.WriteAllText(config, text.Replace("Server=localhost", "Server=localhost;Port=1"));
            string log;
            try
            {
                log = Run(false);
            }
            finally
            {
                // Restoring the config in finally matters even if Run throws, because later tests
                // run the console from the same file.
                File.WriteAllText(config, text);
            }

            // Expects the connector's connection error, preceded by a tab, in the LOG_ file.
            Assert.Contains("\tUnable to connect to any of the specified MySQL hosts.", log);
        }

        static string Run(bool withApi)
        {
            Process api = withApi ? Start("python3", "\"" + Path.Combine(Root, "stubs", "partner-api", "server.py") + "\"") : null;
            try
            {
                // The stand-in prints one line once it listens.
                api?.StandardOutput.ReadLine();
                Process job = Start("mono", "WalkInConsole.exe");
                // Reading stdout to the end before WaitForExit keeps the child from blocking on a
                // full output pipe; the 60-second wait then only confirms it has exited.
                job.StandardOutput.ReadToEnd();
                Assert.True(job.WaitForExit(60000));
            }
            finally
            {
                api?.Kill();
            }
            return ReadLog("LOG_");
        }

        static Process Start(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments) { WorkingDirectory = ExeDir, UseShellExecute = false, RedirectStandardOutput = true };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        static string ReadLog(string prefix)
        {
            // Log names are the prefix plus the local date as yyyy_MM_dd. A missing file reads as
            // empty text, which the tests take to mean nothing was logged.
            string path = Path.Combine(ExeDir, "Logs", prefix + DateTime.Now.ToString("yyyy_MM_dd") + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        static void AddContact(string emplContID, string pan, string oldEnquiry)
        {
            // Each contact gets EmpanelmentID "E" plus its id and one old enquiry under that
            // EmplID, e.g. id 2 gives E2 with SFDC_Id OLD2.
            Sql("INSERT INTO EmpanelmentContact (EmplContID, Pan_No, EmpanelmentID) VALUES (@id, @pan, @empl);" +
                "INSERT INTO BrokerEnquiry (EmplContID, EmplID, SFDC_Id) VALUES (@id, @empl, @old)",
                "@id", emplContID, "@pan", pan, "@empl", "E" + emplContID, "@old", oldEnquiry);
        }

        static List<string> Enquiries(string emplContID)
        {
            List<string> rows = new List<string>();
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = new MySqlCommand("SELECT CONCAT_WS('|', EmplID, SFDC_Id, SFDC_Name, SFDC_MobileNumberC, " +
                "SFDC_PropStrengthBrokerContactC, SFDC_OldCommentsC) FROM BrokerEnquiry WHERE EmplContID = @id ORDER BY SFDC_Id", connection))
            {
                command.Parameters.AddWithValue("@id", emplContID);
                connection.Open();
                using (MySqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetString(0));
            }
            return rows;
        }

        static void Sql(string sql, params string[] nameValue)
        {
            using (MySqlConnection connection = new MySqlConnection(ConnectionString))
            using (MySqlCommand command = new MySqlCommand(sql, connection))
            {
                // nameValue alternates parameter names and values, so its length must be even; an
                // odd count would index past the end.
                for (int i = 0; i < nameValue.Length; i += 2)
                    command.Parameters.AddWithValue(nameValue[i], nameValue[i + 1]);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
