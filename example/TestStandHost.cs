// The host's part, played here in place of TestStand: builds from a run file what the process model
// and the step types pass to the plug-in, and calls the plug-in in the order they do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.TestMonitorClient;
using NationalInstruments.Skyline.TestMonitorClient.Steps;
using NationalInstruments.TestStand.Interop.API;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient.Example
{
    /// <summary>
    /// Engine and Context are created once per host and shared by every call. Run drives the
    /// Reporter through a fixed sequence: construction, version and status names, message service,
    /// then per UUT initialize, parse, begin or resume, deltas, steps, finalize and track the
    /// report path. RunStep calls the step-type singletons directly. ToPropertyObject turns the run
    /// file's JSON into the PropertyObjects these calls take, and each call's outcome is written to
    /// the output writer.
    /// </summary>
    public sealed class TestStandHost
    {
        /// <summary>
        /// Every setter in this class passes this option, so each path it writes is created when it
        /// doesn't exist yet.
        /// </summary>
        private const int Insert = PropertyOptions.PropOption_InsertIfMissing;

        private readonly TextWriter _output;
        /// <summary>
        /// Relative upload paths and report paths are combined with this directory.
        /// </summary>
        private readonly string _baseDirectory;

        public TestStandHost(TextWriter output, string baseDirectory)
        {
            _output = output;
            _baseDirectory = baseDirectory;
            Engine = new Engine();
            // The context belongs to the same engine. LoadOptions stores the plug-in options in
            // it, and the Get* steps receive it.
            Context = new SequenceContext(Engine);
        }

        public Engine Engine { get; }

        public SequenceContext Context { get; }

        /// <summary>
        /// Runs the UUTs of a run file as the process model does: the run itself, or each entry of
        /// its "uuts" laid over it. Answers the ids of their results.
        /// </summary>
        public List<string> Run(JObject run)
        {
            // One id is added per UUT that got past begin or resume. The list is returned even
            // after an early failure, so it holds the ids gathered so far.
            var resultIds = new List<string>();
            // The run's top-level options reach both the context and the global plug-in options
            // before any Reporter call.
            LoadOptions(run["options"]);
            // A missing or non-date engineStarted throws here. Time and Date split the value into
            // containers; for example 14:05:09.250 becomes Hours 14, Minutes 5, Seconds 9,
            // Milliseconds 250.
            var engineStarted = (DateTime)run["engineStarted"];
            var reporter = new Reporter(Time(engineStarted), Date(engineStarted), out var errorOccurred, out var errorCode, out var errorMessage);
            // Failed prints the outcome and disposes the reporter on error, so each early return
            // leaves no reporter open.
            if (Failed("Reporter", reporter, errorOccurred, errorCode, errorMessage))
            {
                return resultIds;
            }

            reporter.MajorVersion = (ulong)run["testStandVersion"]["major"];
            reporter.MinorVersion = (ulong)run["testStandVersion"]["minor"];

            var names = run["statusNames"];
            // The names are passed in the fixed order Done, Skipped, Passed, Failed, Error,
            // Running, Looping, Terminated, Waiting. A missing name is passed as null.
            reporter.GetTestStandStatusLocalizationSettings((string)names["Done"], (string)names["Skipped"], (string)names["Passed"], (string)names["Failed"],
                (string)names["Error"], (string)names["Running"], (string)names["Looping"], (string)names["Terminated"], (string)names["Waiting"]);
            reporter.CreateMessageService(out errorOccurred, out errorCode, out errorMessage);
            if (Failed("CreateMessageService", reporter, errorOccurred, errorCode, errorMessage))
            {
                return resultIds;
            }

            // Without a "uuts" array, one empty entry runs the run itself once. Each entry is
            // merged over a deep clone, so nothing carries from one entry to the next. Arrays
            // replace rather than append: steps [a, b] with an entry holding steps [c] run only c.
            foreach (JObject entry in run["uuts"] as JArray ?? new JArray(new JObject()))
            {
                var unit = (JObject)run.DeepClone();
                unit.Merge(entry, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                // Only entries carrying options reload them. An entry without options keeps
                // whatever options were loaded last, which may be a previous entry's rather than
                // the run's.
                if (entry["options"] != null)
                {
                    // Options changed in the options dialog between two UUTs.
                    LoadOptions(unit["options"]);
                }

                // The first UUT that fails to begin or resume stops the loop. In that case
                // ProcessResultsFile is never called, and the reporter was already disposed by
                // Failed.
                if (!RunUut(reporter, unit, resultIds))
                {
                    return resultIds;
                }
            }

            reporter.ProcessResultsFile();
            reporter.Dispose();
            return resultIds;
        }

        private void LoadOptions(JToken persistedOptions)
        {
            // The same converted object goes both into the context and to the global options.
            var options = ToPropertyObject(persistedOptions);
            Context.SetPropertyObject("Parameters.ModelPlugin.PluginSpecific.Options", Insert, options);
            GlobalPluginOptions.Instance.LoadPersistedOptionsFromTestStand(options);
        }

        private bool RunUut(Reporter reporter, JObject run, List<string> resultIds)
        {
            // InitializeForResult comes first for each UUT, before the batch id and before
            // ParseResultData.
            reporter.InitializeForResult();
            var processModel = (string)run["processModel"];
            // Under the batch model, a missing batchId creates a new one and prints it. A given
            // batchId is set as current, so several entries can name the same batch.
            if (processModel == "Batch")
            {
                var batchId = (string)run["batchId"];
                if (batchId == null)
                {
                    _output.WriteLine("CreateBatchId: " + reporter.CreateBatchId());
                }
                else
                {
                    reporter.SetCurrentBatchId(batchId);
                }
            }

            var started = (DateTime)run["started"];
            var programFile = (string)run["programFile"];
            var loginName = (string)run["loginName"];
            var uut = ToPropertyObject(run["uut"]);
            // socketCount is required; a missing value makes the int cast throw.
            reporter.ParseResultData(Time(started), Date(started), uut, programFile, loginName, processModel, (int)run["socketCount"]);

            var resumeResultId = (string)run["resumeResultId"];
            // With a resumeResultId the existing result is continued instead of a new execution
            // being begun. A failure of either call ends this UUT and the whole run.
            if (resumeResultId != null)
            {
                reporter.ResumeExecution(resumeResultId, programFile, loginName, out var errorOccurred, out var errorCode, out var errorMessage);
                if (Failed("ResumeExecution", reporter, errorOccurred, errorCode, errorMessage))
                {
                    return false;
                }
            }
            else
            {
                reporter.BeginExecution(programFile, loginName, out var errorOccurred, out var errorCode, out var errorMessage);
                if (Failed("BeginExecution", reporter, errorOccurred, errorCode, errorMessage))
                {
                    return false;
                }
            }

            var resultId = reporter.GetCurrentResultId();
            resultIds.Add(resultId);
            _output.WriteLine("Result id: " + (resultId ?? "<none>"));

            // Each delta is an array of step results, sent in file order. Their errors are only
            // printed and don't stop the UUT.
            foreach (JArray delta in run["deltas"] ?? new JArray())
            {
                ProcessDelta(reporter, delta);
            }

            // The socket index read from the uut container is used for every step and for the
            // report path.
            var socket = (int)uut.GetValNumber("TestSocketIndex", 0);
            foreach (JObject step in run["steps"] ?? new JArray())
            {
                RunStep(step, socket);
            }

            // Both final.status and final.totalTime are required; a missing one makes its cast
            // throw.
            var finalized = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
            finalized.SetValString("Status", Insert, (string)run["final"]["status"]);
            finalized.SetValNumber("TS.TotalTime", Insert, (double)run["final"]["totalTime"]);
            reporter.FinalizeExecution(finalized);

            // The report path is tracked only after FinalizeExecution, with the runtime variables
            // carrying this UUT's result id.
            reporter.TrackReportPath(ReportPlugins((string)run["reportPath"], socket), RuntimeVariables(resultId), socket);
            return true;
        }

        /// <summary>
        /// One delta of results, with their parent ids, module parameters and step data, as the
        /// process model hands them over.
        /// </summary>
        private void ProcessDelta(Reporter reporter, JArray delta)
        {
            // The four arrays run in parallel: element i of each belongs to delta[i], and each one
            // gets an element for every result.
            var results = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
            var parentIds = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, true, "", 0);
            var moduleParameters = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
            var stepData = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
            for (int i = 0; i < delta.Count; i++)
            {
                var step = (JObject)delta[i];
                var result = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                // Every result needs an id. A thread-complete entry gets only the id and the flag,
                // but it still adds parent, module and data elements, which keeps the indexes
                // aligned.
                result.SetValNumber("TS.Id", Insert, (double)step["id"]);
                if (step["threadComplete"] != null)
                {
                    result.SetValBoolean("TS.ThreadComplete", Insert, true);
                }
                else
                {
                    result.SetValString("TS.StepName", Insert, (string)step["name"]);
                    // Absent optional fields default to an empty step type and times of 0.
                    result.SetValString("TS.StepType", Insert, (string)step["stepType"] ?? string.Empty);
                    result.SetValNumber("TS.StartTime", Insert, (double?)step["startTime"] ?? 0);
                    result.SetValNumber("TS.TotalTime", Insert, (double?)step["totalTime"] ?? 0);
                    result.SetValString("Status", Insert, (string)step["status"]);
                    if ((bool?)step["provisional"] == true)
                    {
                        result.SetValBoolean("TS.Provisional", Insert, true);
                    }

                    var additionalResults = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                    // The file ids are named and placed at offset 0 of AdditionalResults, so the
                    // plug-in can find them by that name.
                    if (step["fileIds"] != null)
                    {
                        var fileIds = ToPropertyObject(step["fileIds"]);
                        fileIds.Name = "NI.SYSTEMLINK.TESTMONITOR.FILE";
                        additionalResults.SetPropertyObjectByOffset(0, Insert, fileIds);
                    }

                    result.SetPropertyObject("AdditionalResults", Insert, additionalResults);
                }

                results.SetPropertyObjectByOffset(i, Insert, result);
                var parentId = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
                // A result without a parent gets parent id 0.
                parentId.SetValNumber(string.Empty, 0, (double?)step["parent"] ?? 0);
                parentIds.SetPropertyObjectByOffset(i, Insert, parentId);

                var module = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                module.SetValNumber("Id", Insert, (double)step["id"]);
                var parameters = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);
                // Each JSON property becomes one element named after the property, appended at the
                // current element count. The elements therefore keep the JSON order.
                foreach (var parameter in (step["parameters"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    var value = ToPropertyObject(parameter.Value);
                    value.Name = parameter.Name;
                    parameters.SetPropertyObjectByOffset(parameters.GetNumElements(), Insert, value);
                }

                module.SetPropertyObject("Parameters", Insert, parameters);
                moduleParameters.SetPropertyObjectByOffset(i, Insert, module);

                var data = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                data.SetValString("Text", Insert, (string)step["data"]?["text"] ?? string.Empty);
                // Missing step data gives empty text and an empty array. By ValueType(null), that
                // array is string-typed.
                data.SetPropertyObject("Parameters", Insert, ToPropertyObject(step["data"]?["parameters"] ?? new JArray()));
                stepData.SetPropertyObjectByOffset(i, Insert, data);
            }

            reporter.ProcessResultData(results, parentIds, moduleParameters, stepData, out var errorOccurred, out var errorCode, out var errorMessage);
            Print("ProcessResultData (" + delta.Count + " results)", errorOccurred, errorCode, errorMessage);
        }

        /// <summary>
        /// Runs one of the plug-in's step types as TestStand does when the sequence reaches it.
        /// </summary>
        public void RunStep(JObject step, int socket)
        {
            // A missing text field reads as an empty string, and a missing flag as false.
            string Text(string name) => (string)step[name] ?? string.Empty;
            bool Flag(string name) => (bool?)step[name] ?? false;
            var type = (string)step["type"];
            switch (type)
            {
                case "AddKeyword":
                    ResultMetadataConfigurationEndpoint.Instance.AddKeyword(socket, Text("keyword"));
                    break;
                case "AddProperty":
                    ResultMetadataConfigurationEndpoint.Instance.AddProperty(socket, Text("key"), Text("value"));
                    break;
                case "UploadFile":
                    // Without a path, an empty string is passed on uncombined. Path.Combine keeps
                    // an absolute path unchanged and resolves a relative one against the base
                    // directory.
                    var path = step["path"] == null ? string.Empty : Path.Combine(_baseDirectory, Text("path"));
                    CustomFileUploadSingleton.Instance.UploadAndAttach(socket, path, Text("fileId"));
                    break;
                case "SendEmail":
                    EmailNotificationControlEndpoint.Instance.SendEmail(socket, Text("address"), Flag("sendImmediately"), Flag("sendOnPassed"), Flag("sendOnTerminated"),
                        Flag("sendOnFailed"), Flag("sendOnErrored"), Text("templateId"), Text("addressGroupId"), Text("notificationStrategyId"));
                    break;
                case "GetTemplates":
                    // The Get* steps return after printing their list, so no "done" line follows
                    // them.
                    PrintList(type, EmailNotificationControlEndpoint.Instance.GetTemplateInfo(socket, Text("location"), Context));
                    return;
                case "GetAddressGroups":
                    PrintList(type, EmailNotificationControlEndpoint.Instance.GetAddressGroupInfo(socket, Text("location"), Context));
                    return;
                case "GetNotificationStrategies":
                    PrintList(type, EmailNotificationControlEndpoint.Instance.GetNotificationStrategies(socket, Text("location"), Context));
                    return;
                default:
                    throw new ArgumentException("Unknown step type " + type);
            }

            _output.WriteLine(type + ": done");
        }

        /// <summary>
        /// Builds a PropertyObject from JSON: strings, numbers, booleans, containers and arrays.
        /// </summary>
        public PropertyObject ToPropertyObject(JToken token)
        {
            // JSON null falls to the default branch and becomes an empty string value. A C# null
            // token throws at token.Type.
            switch (token.Type)
            {
                case JTokenType.Object:
                    var container = Engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                    foreach (var property in ((JObject)token).Properties())
                    {
                        container.SetPropertyObject(property.Name, Insert, ToPropertyObject(property.Value));
                    }

                    return container;
                case JTokenType.Array:
                    // The array's element type comes from the first element only. An empty array
                    // has a null first element and becomes a string array.
                    var array = Engine.NewPropertyObject(ValueType(token.FirstOrDefault()), true, "", 0);
                    var offset = 0;
                    foreach (var element in token)
                    {
                        array.SetPropertyObjectByOffset(offset++, Insert, ToPropertyObject(element));
                    }

                    return array;
                default:
                    var value = Engine.NewPropertyObject(ValueType(token), false, "", 0);
                    if (token.Type == JTokenType.Boolean)
                    {
                        value.SetValBoolean(string.Empty, 0, (bool)token);
                    }
                    else if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
                    {
                        // Integers and floats both become doubles, so 3 is stored as 3.0.
                        value.SetValNumber(string.Empty, 0, (double)token);
                    }
                    else
                    {
                        value.SetValString(string.Empty, 0, (string)token ?? string.Empty);
                    }

                    return value;
            }
        }

        private static PropertyValueTypes ValueType(JToken token)
        {
            // A null token, an array or any other type falls to the default and yields the string
            // type.
            switch (token?.Type)
            {
                case JTokenType.Boolean:
                    return PropertyValueTypes.PropValType_Boolean;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return PropertyValueTypes.PropValType_Number;
                case JTokenType.Object:
                    return PropertyValueTypes.PropValType_Container;
                default:
                    return PropertyValueTypes.PropValType_String;
            }
        }

        private PropertyObject Time(DateTime time)
        {
            return ToPropertyObject(new JObject { ["Hours"] = time.Hour, ["Minutes"] = time.Minute, ["Seconds"] = time.Second, ["Milliseconds"] = time.Millisecond });
        }

        private PropertyObject Date(DateTime date)
        {
            return ToPropertyObject(new JObject { ["Year"] = date.Year, ["Month"] = date.Month, ["MonthDay"] = date.Day });
        }

        /// <summary>
        /// The model plug-in list: a plug-in that is fully loaded (a string), and the report
        /// generator with the report path of each socket.
        /// </summary>
        private PropertyObject ReportPlugins(string reportPath, int socket)
        {
            // The per-socket list has socket + 1 entries, and only the entry at the socket index
            // gets the path. For example, socket 2 with "r.xml" gives "", "" and the base
            // directory combined with r.xml. A null report path leaves every entry empty.
            var perSocket = new JArray(Enumerable.Range(0, socket + 1).Select(i => new JObject { ["Path"] = i == socket && reportPath != null ? Path.Combine(_baseDirectory, reportPath) : string.Empty }));
            return ToPropertyObject(new JArray(
                "Database logger",
                new JObject
                {
                    ["Base"] = new JObject { ["SequenceFileName"] = "NI_ReportGenerator.seq" },
                    ["PluginSpecific"] = new JObject { ["RuntimeVariables"] = new JObject { ["PerSocket"] = perSocket } },
                }));
        }

        private PropertyObject RuntimeVariables(string resultId)
        {
            // A null result id becomes an empty CurrentRunId.
            return ToPropertyObject(new JObject { ["CurrentRunId"] = resultId ?? string.Empty });
        }

        private void Print(string call, bool errorOccurred, int errorCode, string errorMessage)
        {
            // Each line reads "call: ok" or "call: error code: message".
            _output.WriteLine(call + ": " + (errorOccurred ? "error " + errorCode + ": " + errorMessage : "ok"));
        }

        /// <summary>
        /// TestStand reports an error of the plug-in and ends the execution.
        /// </summary>
        private bool Failed(string call, Reporter reporter, bool errorOccurred, int errorCode, string errorMessage)
        {
            // The outcome is always printed. The returned flag tells the caller to return at once.
            Print(call, errorOccurred, errorCode, errorMessage);
            if (errorOccurred)
            {
                reporter.Dispose();
            }

            return errorOccurred;
        }

        private void PrintList(string type, PropertyObject list)
        {
            // The count is printed first, followed by one "Id: Name" line per element.
            _output.WriteLine(type + ": " + list.GetNumElements() + " written");
            for (int i = 0; i < list.GetNumElements(); i++)
            {
                var element = list.GetPropertyObjectByOffset(i, 0);
                _output.WriteLine("  " + element.GetValString("Id", 0) + ": " + element.GetValString("Name", 0));
            }
        }
    }
}
