/*
 * Checks the rules a Reporter's runs depend on, mostly through full runs against Host's server and
 * a few direct calls to the Reporter and StepDataBuilder. Each test changes the sample run's JSON
 * (deltas, final status, UUT data, steps, options) and reads back results, steps, tags, files,
 * e-mails or the host's printed output. One test repeats the Reporter's begin sequence by hand to
 * put two reporters on the same socket.
 */
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Example;
using NationalInstruments.SystemLink.Clients.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// The rules the Reporter's runs rest on: statuses, file ids, batches, step data, e-mails,
    /// sockets taken over by a newer reporter, stale socket tags, errors and reports.
    /// </summary>
    public class ReporterRuleTests
    {
        [Fact]
        public void TerminatedRunTerminatesItsIncompleteStepsAndTheirData()
        {
            var run = Host.SampleRun("ReportData");
            // deltas is a list of batches of step changes. Step 1 is still provisional, step 6 is
            // incomplete with step data, and step 7 is done.
            run["deltas"] = JArray.Parse(@"[[
                {'id':1,'parent':0,'name':'MainSequence','status':'Läuft','provisional':true},
                {'id':6,'parent':1,'name':'Wait For Fixture','status':'Wartet','data':{'text':'','parameters':[{'name':'Fixture','status':'Wartet'}]}},
                {'id':7,'parent':1,'name':'Done Step','status':'Done'}]]");
            // This final status name is expected to map to TERMINATED.
            run["final"]["status"] = "Abgebrochen";

            var resultId = Host.Run(run);

            Assert.Equal("TERMINATED", (string)Host.Result(resultId)["status"]["statusType"]);
            var steps = Host.Steps(resultId);
            // Incomplete steps take the final status name as theirs, and so do their parameters.
            // Step 7 is already done and keeps DONE.
            var waiting = steps.Single(s => (string)s["stepId"] == "6");
            Assert.Equal("TERMINATED", (string)waiting["status"]["statusType"]);
            Assert.Equal("Abgebrochen", (string)waiting["status"]["statusName"]);
            Assert.Equal("Abgebrochen", (string)waiting["parameters"][0]["status"]);
            Assert.Equal("TERMINATED", (string)steps.Single(s => (string)s["stepId"] == "1")["status"]["statusType"]);
            Assert.Equal("DONE", (string)steps.Single(s => (string)s["stepId"] == "7")["status"]["statusType"]);
        }

        [Fact]
        public void ReadsOneFileIdOrAListFromAdditionalResults()
        {
            var run = Host.SampleRun("ReportData");
            // A single string instead of a list is expected to be read as one id, ahead of the
            // sample's own two.
            run["deltas"][0][1]["fileIds"] = "single-capture";

            var fileIds = Host.Result(Host.Run(run))["fileIds"].Values<string>();

            Assert.Equal(new[] { "single-capture", "scope-capture-1", "scope-capture-2" }, fileIds);
        }

        [Fact]
        public void BatchRunCarriesItsBatchIdAndSerialNumber()
        {
            var run = Host.SampleRun("ReportData");
            // A batch run must copy the batch id and the UUT's batch serial number into the
            // result's properties.
            run["processModel"] = "Batch";
            run["batchId"] = "batch-7";
            run["uut"]["BatchSerialNumber"] = "B-1";

            var properties = Host.Result(Host.Run(run))["properties"];

            Assert.Equal("batch-7", (string)properties["nitmBatchId"]);
            Assert.Equal("B-1", (string)properties["nitmBatchSerialNumber"]);
        }

        [Fact]
        public void StepDataHoldsTextAndParametersOrNothing()
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);

            // Empty text becomes null. Parameter values become strings: 4.98 gives "4.98", and the
            // nested limits object gives its JSON text "{\"low\":1.0}".
            var data = StepDataBuilder.Build(host.ToPropertyObject(JObject.Parse("{'Text':'','Parameters':[{'name':'V','measurement':4.98,'limits':{'low':1}}]}")));

            Assert.Null(data.Text);
            Assert.Equal("4.98", data.Parameters[0]["measurement"]);
            Assert.Equal("{\"low\":1.0}", data.Parameters[0]["limits"]);
            // With no text and no parameters, no step data is built at all.
            Assert.Null(StepDataBuilder.Build(host.ToPropertyObject(JObject.Parse("{'Parameters':[]}"))));
        }

        [Fact]
        public void DelayedEmailGoesOnlyForTheStatusesAskedFor()
        {
            var run = Host.SampleRun("ReportData");
            // The same run goes twice: first with the sample's FAILED outcome, then with a final
            // status expected to give PASSED. Since only passed and terminated were asked for,
            // exactly one e-mail is expected.
            run["steps"] = JArray.Parse("[{'type':'SendEmail','address':'on-passed@example.com','sendOnPassed':true,'sendOnTerminated':true}]");
            Host.Run(run);
            run["final"]["status"] = "Bestanden";
            Host.Run(run);

            var email = Host.Emails("on-passed@example.com", 1).Single();

            Assert.EndsWith(": PASSED", (string)email["subject"]);
        }

        [Fact]
        public void EmailToAServerThatCannotBeReachedDoesNotEndTheRun()
        {
            var run = Host.SampleRun("ReportData", "StoreAndForwardEnabled");
            run["steps"] = JArray.Parse("[{'type':'SendEmail','address':'unreachable@example.com','sendImmediately':true,'sendOnFailed':true}]");
            (string Output, int ExitCode) example = default;

            // RunExample uses a process of its own, so the plug-in's singletons start fresh. With
            // the server down and store-and-forward on, the e-mail step must still finish and the
            // process must exit with 0.
            Host.WithServerDown(() => example = Host.RunExample(run));

            Assert.Contains("SendEmail: done", example.Output);
            Assert.Equal(0, example.ExitCode);
        }

        [Fact]
        public void ReporterLeavingASocketTakenOverByANewerOneKeepsTheNewerRegistered()
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);
            var run = Host.SampleRun("ReportData");
            // Loads the run's options into the global singleton, as TestStand would, before any
            // reporter is built.
            GlobalPluginOptions.Instance.LoadPersistedOptionsFromTestStand(host.ToPropertyObject(run["options"]));
            var time = host.ToPropertyObject(JObject.Parse("{'Hours':8,'Minutes':0,'Seconds':5,'Milliseconds':0}"));
            var date = host.ToPropertyObject(JObject.Parse("{'Year':2026,'Month':12,'MonthDay':13}"));
            // Repeats the Reporter's calls in the order a run makes them; the out values are
            // ignored.
            Reporter Begin()
            {
                var reporter = new Reporter(time, date, out _, out _, out _);
                reporter.GetTestStandStatusLocalizationSettings("Done", "Skipped", "Passed", "Failed", "Error", "Running", "Looping", "Terminated", "Waiting");
                reporter.CreateMessageService(out _, out _, out _);
                reporter.InitializeForResult();
                reporter.ParseResultData(time, date, host.ToPropertyObject(run["uut"]), "PowerBoard.seq", "operator1", "Sequential", 1);
                reporter.BeginExecution("PowerBoard.seq", "operator1", out _, out _, out _);
                return reporter;
            }

            var older = Begin();
            using (var newer = Begin())
            {
                // The older reporter leaves while the newer one holds the same socket. The e-mail
                // step must then resolve to the newer reporter's result.
                older.Dispose();
                host.RunStep(JObject.Parse("{'type':'SendEmail','address':'taken-over@example.com','sendImmediately':true}"), 0);

                Assert.Equal(newer.GetCurrentResultId(), (string)Host.Emails("taken-over@example.com", 1).Single()["fields"]["id"]);
            }
        }

        [Fact]
        public void DisablesOnlyThisSystemsStaleSocketTags()
        {
            // Seeds socket 3's status tag as PASSED for this system and for another one.
            foreach (var system in new[] { "tester-01", "tester-02" })
            {
                var path = system + ".TestMonitor.3.Status";
                Host.Post("/nitag/v2/update-tags", JObject.Parse("{'tags':[{'path':'" + path + "','keywords':['nitmSocketStatus'],'properties':{'nitmTestSocketIndex':'3'}}]}"));
                Host.Post("/nitag/v2/update-current-values", JObject.Parse("{'values':[{'path':'" + path + "','value':'PASSED'}]}"));
            }

            Host.Run(Host.SampleRun("SetSystemStatusTags"));

            // The run disables only the stale tag of its own system, going by the minion id.
            Assert.Equal("Disabled", Host.TagValue("tester-01.TestMonitor.3.Status"));
            Assert.Equal("PASSED", Host.TagValue("tester-02.TestMonitor.3.Status"));
        }

        [Fact]
        public void UnmanagedSystemIsAnErrorOnlyWithoutStoreAndForward()
        {
            var output = new StringWriter();

            // Without a minion id, the ReportData run should fail. The StoreAndForwardAlways run
            // should still report "Reporter: ok".
            Host.WithoutMinionId(() =>
            {
                Host.Run(Host.SampleRun("ReportData"), output);
                Host.Run(Host.SampleRun("StoreAndForwardAlways"), output);
            });

            // Exactly one error line is expected, and it comes from the first run.
            var errors = output.ToString().Split('\n').Where(l => l.Contains("error")).ToArray();
            Assert.StartsWith("Reporter: error -8001: This system is not managed", errors.Single());
            Assert.Contains("Reporter: ok", output.ToString());
        }

        [Fact]
        public void NotConfiguredServerIsRethrown()
        {
            // A null URI deletes the configuration file. The resulting ApiException is rethrown
            // out of Host.Run rather than printed.
            Host.WithConfiguration(null, () =>
            {
                var error = Assert.Throws<ApiException>(() => Host.Run(Host.SampleRun("ReportData")));
                Assert.Equal("Skyline.NotConfigured", error.Error.Name);
            });
        }

        [Fact]
        public void ResultWithoutDataReportingGetsNoFileOfThePreviousResult()
        {
            var run = Host.SampleRun("ReportData");
            // Two UUTs: the first uses the defaults. The second has ReportData off and uploads a
            // file.
            run["uuts"] = JArray.Parse("[{}, {'options':{'ReportData':false},'steps':[{'type':'UploadFile','path':'fixture-certificate.txt'}]}]");
            var output = new StringWriter();

            Host.Run(run, output);

            // "Result id: " is 11 characters long, so Substring(11) leaves just the id.
            var firstResultId = output.ToString().Split('\n').First(l => l.StartsWith("Result id: ")).Substring(11).Trim();
            Assert.Equal(new[] { "scope-capture-1", "scope-capture-2" }, Host.Result(firstResultId)["fileIds"].Values<string>());
            Assert.Contains("Result id: <none>", output.ToString());
        }

        [Fact]
        public void AssetReportAloneIsAwaitedAndAttached()
        {
            var run = Host.SampleRun("ReportData", "UploadReportFile", "UploadAssetReports");
            // With TestStand 20 and only asset reports on, the asset report must still be awaited
            // and attached.
            run["testStandVersion"]["major"] = 20;

            var resultId = Host.Run(run);

            Assert.Contains(Host.FilesOf(resultId), f => (string)f["properties"]["Name"] == "AssetReport-tester-01.csv");
        }
    }
}
