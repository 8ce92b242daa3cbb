// Stand-in for the Skyline message library (NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages)
// and for SkylinePathConstants of NationalInstruments.Skyline.MessageBus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages
{
    public enum StatusType
    {
        [EnumMember(Value = "RUNNING")] RUNNING,
        [EnumMember(Value = "LOOPING")] LOOPING,
        [EnumMember(Value = "WAITING")] WAITING,
        [EnumMember(Value = "UNKNOWN")] UNKNOWN,
        [EnumMember(Value = "DONE")] DONE,
        [EnumMember(Value = "SKIPPED")] SKIPPED,
        [EnumMember(Value = "PASSED")] PASSED,
        [EnumMember(Value = "FAILED")] FAILED,
        [EnumMember(Value = "ERROR")] ERROR,
        [EnumMember(Value = "TERMINATED")] TERMINATED,
    }

    public class Status
    {
        public StatusType StatusType { get; set; }

        public string StatusName { get; set; }
    }

    public class NamedValue
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class StepData
    {
        public string Text { get; set; }

        public List<Dictionary<string, string>> Parameters { get; set; }
    }

    public class ResultCreateRequest
    {
        public Status Status { get; set; }

        public DateTime StartedAt { get; set; }

        public string ProgramName { get; set; }

        public string SystemId { get; set; }

        public string HostName { get; set; }

        public string Operator { get; set; }

        public string SerialNumber { get; set; }

        public string PartNumber { get; set; }

        public double TotalTimeInSeconds { get; set; }

        public List<string> Keywords { get; set; }

        public Dictionary<string, string> Properties { get; set; }

        public List<string> FileIds { get; set; }
    }

    public class ResultUpdateRequest : ResultCreateRequest
    {
        public string Id { get; set; }
    }

    public class ResultResponse : ResultUpdateRequest
    {
        public DateTime UpdatedAt { get; set; }
    }

    public class StepUpdateRequest
    {
        public string StepId { get; set; }

        public string ResultId { get; set; }

        public string Name { get; set; }

        public string StepType { get; set; }

        public DateTime StartedAt { get; set; }

        public double TotalTimeInSeconds { get; set; }

        public Status Status { get; set; }

        public List<NamedValue> Inputs { get; set; }

        public List<NamedValue> Outputs { get; set; }

        public string DataModel { get; set; }

        public StepData Data { get; set; }
    }

    public class StepCreateRequest : StepUpdateRequest
    {
        public string ParentId { get; set; }
    }
}

namespace NationalInstruments.Skyline.MessageBus
{
    public static class SkylinePathConstants
    {
        /// <summary>
        /// $PROGRAMDATA/National Instruments/Skyline; without PROGRAMDATA, under the common
        /// application data folder.
        /// </summary>
        public static string ApplicationDataDirectory => Path.Combine(
            Environment.GetEnvironmentVariable("PROGRAMDATA") ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "National Instruments",
            "Skyline");
    }
}
