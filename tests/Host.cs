using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using NationalInstruments.Skyline.TestMonitorClient.Example;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// One server stand-in on a free loopback port for the whole test run, and a temporary folder
    /// standing for C:\ProgramData that names it; runs go through the example host as TestStand's part.
    /// </summary>
    internal static class Host
    {
        public static readonly string Directory = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string ProgramData = Path.Combine(Path.GetTempPath(), "tmc-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Skyline = Path.Combine(ProgramData, "National Instruments", "Skyline");
        public static readonly string ServerUri;
        private static readonly string ConfigurationFile = Path.Combine(Skyline, "HttpConfigurations", "http_master.json");
        private static readonly string MinionIdFile = Path.Combine(ProgramData, "National Instruments", "salt", "conf", "minion_id");
        private static readonly HttpClient Client = new HttpClient();

        static Host()
        {
            var port = FreePort();
            ServerUri = "http://localhost:" + port;
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(ConfigurationFile));
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(MinionIdFile));
            File.WriteAllText(MinionIdFile, "tester-01");
            Configure(ServerUri);
            Environment.SetEnvironmentVariable("PROGRAMDATA", ProgramData);

            var server = Process.Start(new ProcessStartInfo("mono", "SystemLinkServer.exe " + port + " sample-data.json")
            {
                WorkingDirectory = Directory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The server's log is read as it comes, so that it never waits on a full pipe.
            var listening = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => listening.Set();
            server.BeginOutputReadLine();
            listening.Wait();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        }

        public static JObject Get(string route)
        {
            return JObject.Parse(Client.GetStringAsync(ServerUri + route).Result);
        }

        public static JObject Result(string resultId) => Get("/nitestmonitor/v2/results/" + resultId);

        public static JArray Steps(string resultId) => (JArray)Get("/nitestmonitor/v2/steps?resultId=" + resultId)["steps"];

        /// <summary>
        /// The files of the server that the result names.
        /// </summary>
        public static JToken[] FilesOf(string resultId)
        {
            var fileIds = Result(resultId)["fileIds"].Values<string>().ToList();
            return Get("/nifile/v1/service-groups/Default/files")["availableFiles"].Where(f => fileIds.Contains((string)f["id"])).ToArray();
        }

        /// <summary>
        /// The e-mails sent to the address, once there are as many as expected (they are sent
        /// without being waited for), or after five seconds.
        /// </summary>
        public static JToken[] Emails(string address, int expected)
        {
            JToken[] emails;
            var stopwatch = Stopwatch.StartNew();
            do
            {
                emails = Get("/ninotification/v1/sent-emails")["emails"].Where(e => e["to"].Values<string>().Contains(address)).ToArray();
            }
            while (emails.Length < expected && stopwatch.ElapsedMilliseconds < 5000);

            return emails;
        }

        public static JObject Post(string route, JObject body)
        {
            var response = Client.PostAsync(ServerUri + route, new StringContent(body.ToString())).Result.EnsureSuccessStatusCode();
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        public static JToken Tag(string path)
        {
            return Post("/nitag/v2/query-tags", new JObject { ["path"] = path })["tags"].Single();
        }

        public static string TagValue(string path)
        {
            return (string)Get("/nitag/v2/tags/" + path + "/values/current")["value"];
        }

        /// <summary>
        /// The sample run of the example, with every option off unless given.
        /// </summary>
        public static JObject SampleRun(params string[] options)
        {
            var run = JObject.Parse(File.ReadAllText(Path.Combine(Directory, "sample-run.json")));
            foreach (var option in (JObject)run["options"])
            {
                run["options"][option.Key] = Array.IndexOf(options, option.Key) >= 0;
            }

            run["steps"] = new JArray();
            return run;
        }

        public static string Run(JObject run, StringWriter output = null)
        {
            return new TestStandHost(output ?? new StringWriter(), Directory).Run(run).LastOrDefault();
        }

        /// <summary>
        /// Runs the run file in an example process of its own, as the README's start does, so that
        /// the plug-in's singletons begin anew; answers what it printed and how it exited.
        /// </summary>
        public static (string Output, int ExitCode) RunExample(JObject run)
        {
            var runFile = Path.Combine(Directory, "run-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(runFile, run.ToString());
            using (var example = Process.Start(new ProcessStartInfo("mono", "Example.exe run \"" + runFile + "\"")
            {
                WorkingDirectory = Directory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            }))
            {
                var output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                File.Delete(runFile);
                return (output, example.ExitCode);
            }
        }

        /// <summary>
        /// Runs the action with the configuration naming a port where no server listens.
        /// </summary>
        public static void WithServerDown(Action action)
        {
            WithConfiguration("http://localhost:" + FreePort(), action);
        }

        /// <summary>
        /// Runs the action with the configuration naming the given server, or with none.
        /// </summary>
        public static void WithConfiguration(string uri, Action action)
        {
            Configure(uri);
            try
            {
                action();
            }
            finally
            {
                Configure(ServerUri);
            }
        }

        public static void WithoutMinionId(Action action)
        {
            File.Delete(MinionIdFile);
            try
            {
                action();
            }
            finally
            {
                File.WriteAllText(MinionIdFile, "tester-01");
            }
        }

        private static void Configure(string uri)
        {
            if (uri == null)
            {
                File.Delete(ConfigurationFile);
                return;
            }

            File.WriteAllText(ConfigurationFile, new JObject { ["Uri"] = uri }.ToString());
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
