using System.Linq;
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
            var resultId = Host.Run(Host.SampleRun("ReportData"));

            var result = Host.Get("/nitestmonitor/v2/results/" + resultId);
            Assert.Equal("FAILED", result["status"]["statusType"]);
            Assert.Equal(12.5, (double)result["totalTimeInSeconds"]);
            Assert.Equal("F-7", result["properties"]["Fixture"]);
            var steps = Host.Get("/nitestmonitor/v2/steps?resultId=" + resultId)["steps"];
            Assert.Equal(new[] { "1", "2", "4", "3" }, steps.Select(s => (string)s["stepId"]));
            Assert.Equal("FAILED", steps.Single(s => (string)s["stepId"] == "4")["status"]["statusType"]);
        }
    }
}
