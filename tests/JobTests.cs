/*
 * Drives sample runs through the example TestStand host against the local server that Host starts,
 * then reads back what that server holds: results, steps, files, tags, utilizations and e-mails,
 * or the store-and-forward folders on disk. Most tests begin with Host.SampleRun, which turns off
 * every option not named and empties the steps, then add steps or fields to the run's JSON.
 * Host.Run answers the last line the host returns, which these tests use as the result id. A few
 * tests call the host, the step panels or the options dialog directly. Every test shares the one
 * server and the temporary ProgramData folder, and Host's assembly attribute makes them run one at
 * a time.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.TestMonitorClient.Example;
using NationalInstruments.Skyline.TestMonitorClient.Steps;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// One short test a job, run as TestStand runs it.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void ReportsAUutRun()
        {
            // Only ReportData is on; the returned last line is the new result's id.
            var resultId = Host.Run(Host.SampleRun("ReportData"));

            var result = Host.Result(resultId);
            Assert.Equal("FAILED", (string)result["status"]["statusType"]);
            Assert.Equal(12.5, (double)result["totalTimeInSeconds"]);
            // Properties arrive as strings: a number as "23.5" and a list as its JSON array text.
            Assert.Equal("23.5", (string)result["properties"]["Temperature"]);
            Assert.Equal("[\"A\",\"B\"]", (string)result["properties"]["Lines"]);
            var steps = Host.Steps(resultId);
            // The test expects the server's order, with "4" ahead of "3", not numeric order.
            // Because of that, steps[2] below is step "4" and steps[1] is step "2".
            Assert.Equal(new[] { "1", "2", "4", "3" }, steps.Select(s => (string)s["stepId"]));
            Assert.Equal("FAILED", (string)steps[2]["status"]["statusType"]);
            Assert.Equal("Channel", (string)steps[1]["inputs"][0]["name"]);
            Assert.Equal(4.98, (double)steps[1]["outputs"][0]["value"]);
        }

        [Fact]
        public void ResumesAStoredRunWithItsInputsAndSocketTag()
        {
            // The first run leaves a result on the server. Its id goes into resumeResultId, so the
            // second run continues that result instead of creating one.
            var storedId = Host.Run(Host.SampleRun("ReportData"));
            var resume = Host.SampleRun("ReportData", "SetSystemStatusTags");
            resume["resumeResultId"] = storedId;

            Host.Run(resume);

            Assert.Contains("resumed", Host.Result(storedId)["keywords"].Values<string>());
            // The resumed step is matched by the "_2" suffix of its id rather than by the plain id
            // "2".
            var resumedStep = Host.Steps(storedId).Single(s => ((string)s["stepId"]).EndsWith("_2", StringComparison.Ordinal));
            Assert.Equal("ai0", (string)resumedStep["inputs"][0]["value"]);
            // The socket tag's path is the minion id that Host writes ("tester-01"), then
            // TestMonitor, socket index 0 and Status. Its nitmResultId must point at the resumed
            // result.
            Assert.Equal(storedId, (string)Host.Tag("tester-01.TestMonitor.0.Status")["properties"]["nitmResultId"]);
        }

        /// <summary>
        /// Both store-and-forward options must behave the same when WithServerDown points the
        /// configuration at a port where nothing listens.
        /// </summary>
        [Theory]
        [InlineData("StoreAndForwardAlways")]
        [InlineData("StoreAndForwardEnabled")]
        public void StoresAndForwardsAlwaysOrWhenTheServerIsDown(string storeAndForward)
        {
            var output = new StringWriter();
            string resultId = null;

            Host.WithServerDown(() => resultId = Host.Run(Host.SampleRun("ReportData", storeAndForward, "UploadReportFile"), output));

            Assert.DoesNotContain("error", output.ToString());
            // Stored results get an "offline-" id, and the id doubles as the folder name under
            // Store/results.
            Assert.StartsWith("offline-", resultId);
            var stored = Path.Combine(Host.Skyline, "Store", "results", resultId);
            Assert.Contains("\"serialNumber\":\"SN-0042\"", File.ReadAllText(Path.Combine(stored, "result.json")));
            // One JSON line per created step, matching the four steps that ReportsAUutRun reads
            // back from the server.
            Assert.Equal(4, File.ReadAllLines(Path.Combine(stored, "steps.jsonl")).Length);
            Assert.Contains("\"statusType\":\"FAILED\"", File.ReadAllText(Path.Combine(stored, "updates.jsonl")));
            // The ready-to-post marker file must exist next to the stored result.
            Assert.True(File.Exists(Path.Combine(stored, "ready-to-post")));
            // Each stored file has a folder of its own under Store/files. The report is found by
            // its name in metadata.json, and its folder must carry the same marker.
            Assert.Contains(Directory.GetDirectories(Path.Combine(Host.Skyline, "Store", "files")),
                file => File.ReadAllText(Path.Combine(file, "metadata.json")).Contains("sample-report.xml") && File.Exists(Path.Combine(file, "ready-to-post")));
        }

        /// <summary>
        /// Two TestStand versions, 17.0 and 19.1. Store-and-forward is on but the server is up, so
        /// the report must still reach the server.
        /// </summary>
        [Theory]
        [InlineData(17, 0)]
        [InlineData(19, 1)]
        public void UploadsTheReportOnBehalfOfTheSystemWithStoreAndForwardOn(int major, int minor)
        {
            var run = Host.SampleRun("ReportData", "UploadReportFile", "StoreAndForwardEnabled");
            run["testStandVersion"] = new JObject { ["major"] = major, ["minor"] = minor };

            var resultId = Host.Run(run);

            // Among the server's listed files, only the uploaded report is expected to belong to
            // the result.
            var report = Host.FilesOf(resultId).Single();
            Assert.Equal("sample-report.xml", (string)report["properties"]["Name"]);
            // The report is uploaded on behalf of the system, so it carries the minion id.
            Assert.Equal("tester-01", (string)report["properties"]["minionId"]);
        }

        [Fact]
        public void AttachesSoftwareAndAssetReports()
        {
            var resultId = Host.Run(Host.SampleRun("ReportData", "UploadReportFile", "UploadSystemSoftwareReports", "UploadAssetReports"));

            var names = Host.FilesOf(resultId).Select(f => (string)f["properties"]["Name"]).ToList();
            // Both report names are formed from the report kind and the minion id.
            Assert.Contains("SoftwareReport-tester-01.csv", names);
            Assert.Contains("AssetReport-tester-01.csv", names);
        }

        [Fact]
        public void SetsTheSocketStatusTag()
        {
            var resultId = Host.Run(Host.SampleRun("ReportData", "SetSystemStatusTags"));

            // The tag's current value is the result's status, and its properties tie it to the
            // result.
            Assert.Equal("FAILED", Host.TagValue("tester-01.TestMonitor.0.Status"));
            var tag = Host.Tag("tester-01.TestMonitor.0.Status");
            Assert.Equal(resultId, (string)tag["properties"]["nitmResultId"]);
            Assert.Equal("Tester Socket Status", (string)tag["properties"]["displayName"]);
        }

        [Fact]
        public void EndsEachUutsUtilizationEvenWithoutReportUpload()
        {
            // ReportData is off here, so utilization must still be ended when no result is
            // reported. Each entry in uuts stands for one UUT, with its own login name.
            var run = Host.SampleRun("EnableAssetUtilizationTracking");
            run["uuts"] = JArray.Parse("[{'loginName':'first-uut-tester'},{'loginName':'second-uut-tester'}]");

            Host.Run(run);

            // Only the first UUT's record is checked. Its endTimestamp shows the utilization was
            // closed, not left open.
            var utilization = Host.Get("/niapm/v1/assets/utilizations")["utilizations"].Single(u => (string)u["userName"] == "first-uut-tester");
            Assert.Equal("tester-01", (string)utilization["minionId"]);
            Assert.Equal("PowerBoard.seq", (string)utilization["taskName"]);
            Assert.NotNull(utilization["endTimestamp"]);
        }

        [Fact]
        public void HandsNotConnectedBackToTestStand()
        {
            var output = new StringWriter();
            string serverUri = null;

            Host.WithServerDown(() =>
            {
                // The URI must be read inside the action, because WithServerDown writes the
                // free-port URI before the action and restores the server's URI after it. The
                // trailing slash is appended because the error message is expected to print the
                // URI with one.
                serverUri = JObject.Parse(File.ReadAllText(Path.Combine(Host.Skyline, "HttpConfigurations", "http_master.json")))["Uri"] + "/";
                Host.Run(Host.SampleRun("ReportData"), output);
            });

            // The error is written to the output with TestStand's code -8002 rather than thrown
            // out of Host.Run.
            Assert.Contains("BeginExecution: error -8002: Not connected to the SystemLink server " + serverUri, output.ToString());

            var resume = Host.SampleRun("ReportData");
            // Resuming needs the server too. Against a down server, the unknown stored id is never
            // looked up and the error comes from ResumeExecution.
            resume["resumeResultId"] = "stored-result";
            Host.WithServerDown(() => Host.Run(resume, output));

            Assert.Contains("ResumeExecution: error -8002: Not connected to the SystemLink server", output.ToString());
        }

        [Fact]
        public void AddsKeywordsAndProperties()
        {
            var run = Host.SampleRun("ReportData");
            // Json.NET accepts the single-quoted JSON used for these step lists.
            run["steps"] = JArray.Parse("[{'type':'AddKeyword','keyword':'nightly'},{'type':'AddProperty','key':'Operator Shift','value':'B'}]");

            var result = Host.Result(Host.Run(run));

            Assert.Contains("nightly", result["keywords"].Values<string>());
            Assert.Equal("B", (string)result["properties"]["Operator Shift"]);
        }

        [Fact]
        public void UploadsByPathAndAttachesById()
        {
            var run = Host.SampleRun("ReportData");
            // One step uploads a local file by path; the other only attaches an existing server
            // file by its id.
            run["steps"] = JArray.Parse("[{'type':'UploadFile','path':'fixture-certificate.txt'},{'type':'UploadFile','fileId':'scope-capture-3'}]");

            var resultId = Host.Run(run);

            // The attached id is checked in fileIds only. FilesOf is expected to yield just the
            // uploaded certificate.
            Assert.Contains("scope-capture-3", Host.Result(resultId)["fileIds"].Values<string>());
            var certificate = Host.FilesOf(resultId).Single();
            Assert.Equal("fixture-certificate.txt", (string)certificate["properties"]["Name"]);
            Assert.Equal("tester-01", (string)certificate["properties"]["minionId"]);
        }

        [Fact]
        public void SendsEmailsNowAndOnTheOutcomeInUtc()
        {
            var run = Host.SampleRun("ReportData");
            // sendImmediately and sendOnFailed together should give two e-mails: one at once and
            // one on the FAILED outcome. The address group adds its own address to the recipients.
            run["steps"] = JArray.Parse("[{'type':'SendEmail','address':'now-and-failed@example.com','sendImmediately':true,'sendOnFailed':true,'addressGroupId':'group-line1'}]");

            var resultId = Host.Run(run);

            // E-mails are not awaited when sent, so Emails polls for up to five seconds until two
            // arrive.
            var emails = Host.Emails("now-and-failed@example.com", 2);
            Assert.Equal(2, emails.Length);
            Assert.All(emails, e => Assert.Equal(resultId, (string)e["fields"]["id"]));
            // The subject is the sequence file, the machine name and the result's status.
            Assert.Contains(emails, e => (string)e["subject"] == "PowerBoard.seq on " + Environment.MachineName + ": FAILED");
            Assert.Contains("line1@example.com", emails[0]["to"].Values<string>());
            // The sample's local start time is expected converted to UTC, with a month name, a
            // 12-hour clock and a " UTC" suffix. For example, on a machine at UTC+1 a local
            // 08:00:05 becomes 07:00:05 AM.
            var startedAt = new DateTime(2026, 12, 13, 8, 0, 5).ToUniversalTime().ToString("MMMM dd, yyyy hh:mm:ss tt") + " UTC";
            Assert.Equal(startedAt, (string)emails[0]["fields"]["startedAt"]);
        }

        [Fact]
        public void WritesTemplatesAddressGroupsAndStrategiesToTheirLocations()
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);
            foreach (var step in new[] { "GetTemplates", "GetAddressGroups", "GetNotificationStrategies" })
            {
                // Each step runs straight on the host at index 0 and writes its list to Locals
                // under the step's own name.
                host.RunStep(new JObject { ["type"] = step, ["location"] = "Locals." + step }, 0);
            }

            // The server's sample data is expected to hold two templates.
            Assert.Equal(2, host.Context.GetPropertyObject("Locals.GetTemplates", 0).GetNumElements());
            var group = host.Context.GetPropertyObject("Locals.GetAddressGroups", 0).GetPropertyObjectByOffset(0, 0);
            Assert.Equal("group-line1", group.GetValString("Id", 0));
            // Entries of CcAddresses are plain strings, so they are read with an empty lookup
            // string.
            Assert.Equal("lead@example.com", group.GetPropertyObject("CcAddresses", 0).GetPropertyObjectByOffset(0, 0).GetValString(string.Empty, 0));
            Assert.Equal("SMTP", host.Context.GetPropertyObject("Locals.GetNotificationStrategies", 0).GetPropertyObjectByOffset(0, 0).GetValString("Name", 0));
        }

        [Fact]
        public void LoadsAndPersistsTheOptionsUnderTheSameKeys()
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);
            var context = new SequenceContext(new Engine(suppressModalDialogs: true));
            // Each even index sets the context option to true, and the persisted value is always
            // the opposite. The final check can therefore pass only if the dialog copies the
            // persisted values over the context's values under the same keys.
            var keys = new[] { "ReportData", "SetSystemStatusTags", "UploadReportFile", "UploadSystemSoftwareReports", "UploadAssetReports", "StoreAndForwardAlways", "StoreAndForwardEnabled", "EnableAssetUtilizationTracking" };
            var persisted = new JObject();
            for (int i = 0; i < keys.Length; i++)
            {
                context.SetValBoolean("Parameters.ModelPlugin.PluginSpecific.Options." + keys[i], PropertyOptions.PropOption_InsertIfMissing, i % 2 == 0);
                persisted[keys[i]] = i % 2 != 0;
            }

            // The host converts the persisted JSON into a TestStand property object; the three
            // outputs besides the error flag are not used.
            OptionsDialogLauncher.Instance.LaunchOptionsDialog(context, host.ToPropertyObject(persisted), out var errorOccurred, out _, out _);

            Assert.False(errorOccurred);
            Assert.All(keys, key => Assert.Equal((bool)persisted[key], context.GetValBoolean("Parameters.ModelPlugin.PluginSpecific.Options." + key, 0)));
        }

        [Theory]
        [InlineData("AddKeyword")]
        [InlineData("AddProperty")]
        [InlineData("SendEmail")]
        [InlineData("GetTemplates")]
        [InlineData("GetAddressGroups")]
        [InlineData("GetNotificationStrategies")]
        [InlineData("UploadFile")]
        public void SettingsPanelShowsAndEditsItsStep(string stepType)
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);
            // StepProperties gives the step type's default properties and, through info, the panel
            // that edits them.
            var step = host.ToPropertyObject(Program.StepProperties(stepType, out var info));
            using (var panel = (StepTypeSettingsPanel)info.CreatePanel())
            {
                panel.ShowStep(host.Engine, step);

                // Only the first expression box is checked. Setting its text must write straight
                // into the step's property that the box names.
                var box = panel.Controls.OfType<TSExprTextBox>().First();
                Assert.Equal(step.GetValString(box.PropertySpecifier, 0), box.Text);
                box.Text = "\"edited\"";
                Assert.Equal("\"edited\"", step.GetValString(box.PropertySpecifier, 0));
                // Each check box must show its boolean and write the toggled value back into the
                // step at once.
                foreach (var checkBox in panel.Controls.OfType<TSCheckBox>())
                {
                    var wasChecked = step.GetValBoolean(checkBox.PropertySpecifier, 0);
                    Assert.Equal(wasChecked, checkBox.Checked);
                    checkBox.Checked = !wasChecked;
                    Assert.Equal(!wasChecked, step.GetValBoolean(checkBox.PropertySpecifier, 0));
                }
            }
        }
    }
}
