/*
 * Runs SQL for the tests by piping it into the mariadb command-line client and returning its
 * trimmed text output, and rebuilds the page's tables from the db scripts.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Tests change the database that the page reads: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KdsSetting.Tests
{
    // The tests' MariaDB, through the mariadb client, as the page's own user.
    public static class Db
    {
        static readonly string Port = Environment.GetEnvironmentVariable("KDS_DB_PORT") ?? "13307";

        public static string Query(string sql)
        {
            // -N drops column headers and -B gives batch output, one row per line with
            // tab-separated columns, which tests compare as plain strings.
            var start = new ProcessStartInfo("mariadb", $"--no-defaults -h127.0.0.1 -P{Port} -upos -ppos -N -B pos")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = Process.Start(start);
            process.StandardInput.Write(sql);
            // Closing standard input ends the client's script, so it runs the statements and
            // exits.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            // A nonzero exit fails the calling test, with the client's error text as the message.
            Assert.True(process.ExitCode == 0, error);
            return output.Trim();
        }

        // The schema and the sample data, anew.
        public static void Reset()
        {
            string dir = AppContext.BaseDirectory;
            // Walks up from the build output folder to the first folder that holds db/schema.sql.
            while (!File.Exists(Path.Combine(dir, "db", "schema.sql")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            // The tables are dropped first so the schema script can create them anew; the sample
            // rows follow, all in one client run.
            Query("DROP TABLE IF EXISTS property, productlevel, productgroup, productdept, products, printers, computername, kds_productsetting;\n"
                + File.ReadAllText(Path.Combine(dir, "db", "schema.sql"))
                + File.ReadAllText(Path.Combine(dir, "db", "sample.sql")));
        }
    }
}
