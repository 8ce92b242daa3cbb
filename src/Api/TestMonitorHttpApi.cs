/*
 * Sends test results and steps to the server over HTTP through a TestDataManager built from the
 * configuration that HttpConfigurationManager supplies. Each method copies a request message into
 * the manager's data types, turning a default DateTime into a null StartedAt. Status enums are
 * converted between the two libraries by member name through MapByName. Creating a result also
 * maps the server's reply back into a ResultResponse. Finalizing, error logging and disposal do
 * nothing here, and an empty step list returns before any server call is made.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using SystemLink.Clients.Core;
    using SkylineMessageLibrary.TestMonitorMessages;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TM = SystemLink.Clients.TestMonitor;

    internal class TestMonitorHttpApi : ITestMonitor
    {
        private readonly TM.TestDataManager _manager = null;

        public TestMonitorHttpApi()
        {
            // The configuration is read once here and kept in Configuration, which both the
            // manager and FormatExceptionMessage use.
            HttpConfigurationManager manager = new HttpConfigurationManager();
            this.Configuration = manager.GetConfiguration();
            _manager = new TM.TestDataManager(this.Configuration);
        }

        public HttpConfiguration Configuration { get; }

        public ResultResponse CreateTestResult(ResultCreateRequest request)
        {
            // A StartedAt equal to default(DateTime) counts as unset and is sent as null.
            // TotalTimeInSeconds is passed as is, so a total of 0 is sent as 0 on creation.
            var created = _manager.CreateResult(new TM.ResultData
            {
                Status = ToHttpStatus(request.Status),
                StartedAt = (request.StartedAt == default(DateTime)) ? (DateTime?)null : request.StartedAt,
                ProgramName = request.ProgramName,
                SystemId = request.SystemId,
                HostName = request.HostName,
                Operator = request.Operator,
                SerialNumber = request.SerialNumber,
                PartNumber = request.PartNumber,
                TotalTimeInSeconds = request.TotalTimeInSeconds,
                Keywords = request.Keywords,
                Properties = request.Properties,
                FileIds = request.FileIds,
            });

            // The reply is converted back: a null StartedAt becomes default(DateTime), a missing
            // total time becomes 0, and keywords, properties and file IDs are copied into new
            // collections. Keywords, Properties and FileIds in the reply must be non-null, or
            // ToList and ToDictionary throw.
            return new ResultResponse
            {
                Status = new Status
                {
                    StatusType = MapByName<TM.StatusType, StatusType>(created.Data.Status.StatusType),
                    StatusName = created.Data.Status.StatusName
                },
                StartedAt = created.Data.StartedAt?.UtcDateTime ?? default(DateTime),
                UpdatedAt = created.UpdatedAt.UtcDateTime,
                ProgramName = created.Data.ProgramName,
                Id = created.Id,
                SystemId = created.Data.SystemId,
                HostName = created.Data.HostName,
                Operator = created.Data.Operator,
                SerialNumber = created.Data.SerialNumber,
                PartNumber = created.Data.PartNumber,
                TotalTimeInSeconds = created.Data.TotalTimeInSeconds.GetValueOrDefault(),
                Keywords = created.Data.Keywords.ToList(),
                Properties = created.Data.Properties.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                FileIds = created.Data.FileIds.ToList(),
            };
        }

        public void UpdateTestResult(ResultUpdateRequest request)
        {
            try
            {
                // Unlike creation, a requested total time of 0 is sent as null here, exactly like
                // an unset one.
                _manager.UpdateResult(request.Id, new TM.ResultData
                {
                    Status = ToHttpStatus(request.Status),
                    StartedAt = (request.StartedAt == default(DateTime)) ? (DateTime?)null : request.StartedAt,
                    ProgramName = request.ProgramName,
                    SystemId = request.SystemId,
                    HostName = request.HostName,
                    Operator = request.Operator,
                    SerialNumber = request.SerialNumber,
                    PartNumber = request.PartNumber,
                    // An update that doesn't set the total time leaves it alone, as for StartedAt.
                    TotalTimeInSeconds = (request.TotalTimeInSeconds == default(double)) ? (double?)null : request.TotalTimeInSeconds,
                    Keywords = request.Keywords,
                    Properties = request.Properties,
                    FileIds = request.FileIds,
                }, false);
            }
            catch (ApiException)
            {
                throw;
            }
        }

        public void UpdateTestResults(List<ResultUpdateRequest> requests)
        {
            // Updates are sent one at a time in list order. The first failure stops the loop,
            // after the earlier requests have already been sent.
            foreach (ResultUpdateRequest request in requests)
            {
                UpdateTestResult(request);
            }
        }

        public void CreateTestSteps(List<StepCreateRequest> requests)
        {
            if (requests.Count == 0)
            {
                return;
            }

            // Select is lazy, so this projection runs only when CreateSteps enumerates it, inside
            // the try block. A status that MapByName cannot map, or a null Inputs or Outputs list,
            // throws at that point. A null Data leaves Text and Parameters null.
            var created = requests.Select(s => new TM.StepData
            {
                Status = ToHttpStatus(s.Status),
                StartedAt = (s.StartedAt == default(DateTime)) ? (DateTime?)null : s.StartedAt,
                Name = s.Name,
                StepType = s.StepType,
                StepId = s.StepId,
                ResultId = s.ResultId,
                ParentId = s.ParentId,
                TotalTimeInSeconds = s.TotalTimeInSeconds,
                Inputs = s.Inputs.Select(n => new TM.NamedValue(n.Name, n.Value)).ToList(),
                Outputs = s.Outputs.Select(n => new TM.NamedValue(n.Name, n.Value)).ToList(),
                DataModel = s.DataModel,
                Text = s.Data?.Text,
                Parameters = s.Data?.Parameters,
            });

            try
            {
                _manager.CreateSteps(created);
            }
            catch (ApiException)
            {
                throw;
            }
        }

        public void UpdateTestSteps(List<StepUpdateRequest> requests)
        {
            if (requests.Count == 0)
            {
                return;
            }

            // Built the same way as in CreateTestSteps, except that ParentId is not copied and
            // stays unset in the step data.
            var updated = requests.Select(s => new TM.StepData
            {
                Name = s.Name,
                StepType = s.StepType,
                StepId = s.StepId,
                ResultId = s.ResultId,
                Status = ToHttpStatus(s.Status),
                StartedAt = (s.StartedAt == default(DateTime)) ? (DateTime?)null : s.StartedAt,
                TotalTimeInSeconds = s.TotalTimeInSeconds,
                Inputs = s.Inputs.Select(n => new TM.NamedValue(n.Name, n.Value)).ToList(),
                Outputs = s.Outputs.Select(n => new TM.NamedValue(n.Name, n.Value)).ToList(),
                DataModel = s.DataModel,
                Text = s.Data?.Text,
                Parameters = s.Data?.Parameters,
            });

            try
            {
                _manager.UpdateSteps(updated);
            }
            catch (ApiException)
            {
                throw;
            }
        }

        /// <summary>
        /// Tells the service that the result is complete.
        /// </summary>
        /// <param name="resultId">The ID of the result that is complete.</param>
        public void FinalizeResult(string resultId)
        {
        }

        /// <summary>
        /// Has an empty body, as do FinalizeResult and Dispose, so the message is dropped on the
        /// HTTP path.
        /// </summary>
        public void LogError(string errorMessage)
        {
        }

        public string FormatExceptionMessage(ApiException ex)
        {
            // The exception is ignored. The message is the configured server URI, or
            // Reporter.DefaultNotConfiguredErrorMessage when no configuration or server URI is
            // set.
            return Configuration?.ServerUri?.ToString() ?? Reporter.DefaultNotConfiguredErrorMessage;
        }

        public void Dispose()
        {
        }

        private TM.Status ToHttpStatus(Status status)
        {
            // A null status maps to null, which leaves the status unset in the data sent.
            if (status == null)
            {
                return null;
            }

            return new TM.Status(MapByName<StatusType, TM.StatusType>(status.StatusType), status.StatusName);
        }

        /// <summary>
        /// Maps one enum value by its name to its corresponding value in another enum type.
        /// </summary>
        /// <typeparam name="TIn">The enum type to map from.</typeparam>
        /// <typeparam name="TOut">The enum type to map to.</typeparam>
        /// <param name="value">The input value, an instance of TIn.</param>
        private static TOut MapByName<TIn, TOut>(TIn value)
        {
            try
            {
                // Enum.Parse matches the name from ToString in TOut, so a member named X in TIn
                // becomes TOut's member X. An undefined TIn value prints as a number, which
                // Enum.Parse accepts, so it passes through as that number instead of failing.
                return (TOut)Enum.Parse(typeof(TOut), value.ToString());
            }
            catch (ArgumentException)
            {
                // A name with no match in TOut surfaces as an ArgumentException that names the
                // unrecognized value.
                throw new ArgumentException("Unrecognized enum value: " + value.ToString(), nameof(value));
            }
        }
    }
}
