using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Server.Tests {
    // The built server as its users start it: its own process in a fresh working directory
    // (so it makes a new elbemex.db), standard input held open, since Main ends at Console.Read().
    public sealed class ServerProcess : IDisposable {
        /// <summary>
        /// Every server binds port 8080, so only one may run at a time. xUnit runs the tests of one
        /// class in sequence.
        /// </summary>
        static readonly HttpClient http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };
        readonly Process process;
        public readonly string WorkingDirectory = Path.Combine(Path.GetTempPath(), "elbemex-" + Guid.NewGuid().ToString("N"));

        public ServerProcess() {
            Directory.CreateDirectory(WorkingDirectory);
            // Server.dll sits beside the test assembly. The working directory decides where
            // elbemex.db is made.
            process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Server.dll")) {
                WorkingDirectory = WorkingDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            });
            string line;
            // Blocks until the startup line, so no request goes out before the server listens. A
            // null line means stdout closed.
            while ((line = process.StandardOutput.ReadLine()) != "Ожидание подключений...") {
                if (line == null) {
                    throw new InvalidOperationException("the server ended before it listened");
                }
            }
            // Keeps draining stdout so the server never stalls on a full pipe.
            Task.Run(() => process.StandardOutput.ReadToEnd());
        }

        /// <summary>
        /// Throws on any non-success status.
        /// </summary>
        public string Get(string path) => http.GetStringAsync(path).Result;

        /// <summary>
        /// Returns the body whatever the status code, so errors come back as text.
        /// </summary>
        public string Post(string path, string body) =>
            http.PostAsync(path, new StringContent(body, Encoding.UTF8)).Result.Content.ReadAsStringAsync().Result;

        // The first request makes the server create elbemex.db; then come the fuel types, which no endpoint adds.
        public void AddFuelTypes() {
            Get("getStationInfo?id=0");
            Query("INSERT INTO FuelType (FuelTypeID, NameFuelType) VALUES (1, 'АИ-92'), (2, 'АИ-95'), (3, 'ДТ')");
        }

        // Runs SQL on the server's elbemex.db; answers the rows as sqlite3 prints them.
        public string Query(string sql) {
            // With pooling off, no connection keeps the file open when Dispose deletes the
            // directory.
            using var connection = new SqliteConnection($"Data Source={Path.Combine(WorkingDirectory, "elbemex.db")};Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read()) {
                var values = new object[reader.FieldCount];
                reader.GetValues(values);
                rows.Add(string.Join("|", Array.ConvertAll(values, x => Convert.ToString(x, CultureInfo.InvariantCulture))));
            }
            return string.Join("\n", rows);
        }

        public void Dispose() {
            process.Kill();
            // The process must have exited before its directory can be deleted.
            process.WaitForExit();
            Directory.Delete(WorkingDirectory, true);
        }
    }
}
