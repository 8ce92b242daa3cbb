// Stand-in for the SystemLink client library NationalInstruments.SystemLink.Clients.TestMonitor:
// results and steps sent to the Test Monitor service of the configured server.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.SystemLink.Clients.Core;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.SystemLink.Clients.TestMonitor
{
    public enum StatusType
    {
        RUNNING,
        LOOPING,
        WAITING,
        UNKNOWN,
        DONE,
        SKIPPED,
        PASSED,
        FAILED,
        ERROR,
        TERMINATED,
    }

    public class Status
    {
        public Status(StatusType statusType, string statusName)
        {
            StatusType = statusType;
            StatusName = statusName;
        }

        public StatusType StatusType { get; }

        public string StatusName { get; }
    }

    public class NamedValue
    {
        public NamedValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class ResultData
    {
        public Status Status { get; set; }

        public DateTimeOffset? StartedAt { get; set; }

        public string ProgramName { get; set; }

        public string SystemId { get; set; }

        public string HostName { get; set; }

        public string Operator { get; set; }

        public string SerialNumber { get; set; }

        public string PartNumber { get; set; }

        public double? TotalTimeInSeconds { get; set; }

        public List<string> Keywords { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public List<string> FileIds { get; set; }
    }

    public class TestResult
    {
        public string Id { get; set; }

        public DateTimeOffset UpdatedAt { get; set; }

        public ResultData Data { get; set; }
    }

    public class StepData
    {
        public Status Status { get; set; }

        public DateTimeOffset? StartedAt { get; set; }

        public string Name { get; set; }

        public string StepType { get; set; }

        public string StepId { get; set; }

        public string ResultId { get; set; }

        public string ParentId { get; set; }

        public double? TotalTimeInSeconds { get; set; }

        public List<NamedValue> Inputs { get; set; }

        public List<NamedValue> Outputs { get; set; }

        public string DataModel { get; set; }

        public string Text { get; set; }

        public List<Dictionary<string, string>> Parameters { get; set; }
    }

    public class TestDataManager
    {
        private readonly HttpConfiguration _configuration;

        public TestDataManager(HttpConfiguration configuration)
        {
            _configuration = configuration;
        }

        public TestResult CreateResult(ResultData result)
        {
            var created = (JObject)JsonHttp.Post(_configuration, "nitestmonitor/v2/results", new { results = new[] { result } })["results"][0];
            return new TestResult
            {
                Id = (string)created["id"],
                UpdatedAt = created["updatedAt"].ToObject<DateTimeOffset>(),
                Data = created.ToObject<ResultData>(JsonHttp.Serializer),
            };
        }

        public void UpdateResult(string id, ResultData result, bool replace)
        {
            var update = JObject.FromObject(result, JsonHttp.Serializer);
            update["id"] = id;
            JsonHttp.Post(_configuration, "nitestmonitor/v2/update-results", new { results = new[] { update }, replace });
        }

        public void CreateSteps(IEnumerable<StepData> steps)
        {
            JsonHttp.Post(_configuration, "nitestmonitor/v2/steps", new { steps = steps.ToList() });
        }

        public void UpdateSteps(IEnumerable<StepData> steps)
        {
            JsonHttp.Post(_configuration, "nitestmonitor/v2/update-steps", new { steps = steps.ToList() });
        }
    }
}
