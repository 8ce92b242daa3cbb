using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.SystemLink.Clients.Core;
using NationalInstruments.SystemLink.Clients.Tag;
using NationalInstruments.SystemLink.Clients.Tag.Values;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Manages the lifecycle and updates of a socket status tag.
    /// An instance of this class should be created when a Result is not skipped.
    /// </summary>
    internal class SocketStatusManager : IDisposable
    {
        private const string StatusTagDisplayName = "Tester Socket Status";

        private readonly TagManager _tagManager;
        private readonly IBufferedTagWriter _tagBuffer;
        private readonly StringTagValueWriter _statusTagWriter;

        private readonly string _socketStatusTagPath;
        private readonly Dictionary<string, string> _socketStatusTagProperties;
        private readonly List<string> _socketStatusTagKeywords;

        /// <summary>
        /// Status tracked locally so the KeepAliveMessage can report it to TM.
        /// Always set through the <see cref="CurrentStatus"/> property.
        /// </summary>
        private StatusType _currentStatus;

        /// <summary>
        /// True when offline storage is enabled. Status tag management is suppressed
        /// entirely and <see cref="CurrentStatus"/> is tracked locally only.
        /// </summary>
        private readonly bool _isOffline;
        private bool _disposed;

        /// <summary>
        /// Initializes a <see cref="SocketStatusManager"/> instance for a new Result.
        /// Constructor must only be called when a result is not skipped.
        /// </summary>
        /// <param name="resultId">The ID of the Result the status tag belongs to.</param>
        /// <param name="result">The <see cref="ResultCreateRequest"/> for the new Result.</param>
        /// <param name="hostname">The name of the computer running the TestMonitorClient.</param>
        /// <param name="initialStatus">The initial status of the socket. Defaults to <see cref="StatusType.RUNNING"/></param>
        /// <param name="isOffline">True when offline storage is enabled.</param>
        public SocketStatusManager(string resultId, ResultCreateRequest result, string hostname, StatusType initialStatus = StatusType.RUNNING, bool isOffline = false)
        {
            _isOffline = isOffline;
            _currentStatus = initialStatus;

            // Managing socket status tags is tied to the system status tags feature toggle
            // and is disabled in offline mode.
            if (_isOffline || !GlobalPluginOptions.Instance.SystemStatusTagsFeatureEnabled)
            {
                return;
            }

            _tagManager = new TagManager();
            // The writer and its ten-slot buffer exist only when the tag feature is on; otherwise
            // every tag field stays null and no method below touches them.
            _tagBuffer = _tagManager.CreateWriter(10);

            if (result.Properties == null ||
                !result.Properties.TryGetValue(TestMonitorClientConstants.ResultPropertyTestSocketIndexKey, out var testSocketIndex))
            {
                // A result with no socket index is treated as socket 0, so it shares a tag path
                // with the first socket.
                testSocketIndex = TestMonitorClientConstants.SingleThreadedPathSocketIndex;
            }

            var testSocketCount = GetActiveTestSocketCount(result);

            _socketStatusTagPath = BuildSocketStatusTagPath(result.SystemId, testSocketIndex);
            _socketStatusTagProperties = BuildSocketStatusTagProperties(resultId, result, hostname);
            _socketStatusTagKeywords = BuildSocketStatusTagKeywords(result);

            _statusTagWriter = new StringTagValueWriter(_tagBuffer, new TagData(
                _socketStatusTagPath,
                DataType.String,
                _socketStatusTagKeywords,
                _socketStatusTagProperties)
            {
                CollectAggregates = true,
                RetentionType = RetentionType.Permanent,
            });

            // Stale tags are disabled before this socket's tag is written, so when the index is at
            // or above the socket count the Disabled write is overwritten by the initial status in
            // the next call.
            MarkStaleTagsAsDisabled(result.SystemId, testSocketCount);

            // The initial status is written even when it equals the default, so a reused tag path
            // shows this result rather than the previous one.
            CreateOrUpdateSocketStatusTag(_currentStatus);
        }

        /// <summary>
        /// The current status of the socket. Getter is useful so it can be used in the KeepAliveMessage.
        /// Setter automatically updates the socket status tag.
        /// Setter should be used in all cases so the KeepAliveMessage has the latest status.
        /// </summary>
        public StatusType CurrentStatus
        {
            get => _currentStatus;
            set
            {
                // The field is set before the feature check, so the keep-alive status stays
                // current in offline mode or with the feature off.
                _currentStatus = value;

                // Without this check the writer fields would be null and the update would throw.
                if (!_isOffline && GlobalPluginOptions.Instance.SystemStatusTagsFeatureEnabled)
                {
                    CreateOrUpdateSocketStatusTag(_currentStatus);
                }
            }
        }

        /// <summary>
        /// Returns the number of active test sockets in the station.
        /// This is read from the nitmTestSocketCount property of the Result.
        /// If it does not exist, returns "1".
        /// </summary>
        /// <param name="result">The Result to get the count for.</param>
        /// <returns></returns>
        private string GetActiveTestSocketCount(ResultCreateRequest result)
        {
            // Null result or missing property both fall back to one socket; the value is returned
            // unparsed and checked in MarkStaleTagsAsDisabled.
            if (result?.Properties != null &&
                result.Properties.TryGetValue(TestMonitorClientConstants.ResultPropertySocketCount, out var activeTestSockets))
            {
                return activeTestSockets;
            }

            return TestMonitorClientConstants.SingleThreadedSocketCount;
        }

        /// <summary>
        /// Builds the property set for the new socket status tag.
        /// Copies all properties from the Result being created and adds a
        /// display name and a hyperlink to the parent result.
        /// </summary>
        /// <param name="resultId">The ID of the result that is currently being worked on in the socket.</param>
        /// <param name="result">The request to create the new result.</param>
        /// <param name="hostname">The name of the computer running TestMonitorClient.</param>
        /// <returns></returns>
        private Dictionary<string, string> BuildSocketStatusTagProperties(string resultId, ResultCreateRequest result, string hostname)
        {
            // Copies properties from the new result
            var properties = result.Properties != null
                ? new Dictionary<string, string>(result.Properties)
                : new Dictionary<string, string>();

            // These entries overwrite any same-named keys copied from the result properties.
            properties[TestMonitorClientConstants.StatusTagPropertyProgramNameKey] = result.ProgramName;
            properties[TestMonitorClientConstants.ResultPropertyOperatorKey] = result.Operator;
            properties[TestMonitorClientConstants.ResultPropertySerialNumberKey] = result.SerialNumber;
            if (!string.IsNullOrEmpty(resultId))
            {
                // The ID is added only when present, but the hyperlink below is always built and
                // ends with an empty ID if none was given.
                properties[TestMonitorClientConstants.StatusTagPropertyResultIdKey] = resultId;
            }

            // Include hostname for finding a specific test monitor client install.
            properties[TestMonitorClientConstants.StatusTagPropertyHostnameKey] = hostname;
            properties[TestMonitorClientConstants.StatusTagDisplayNameKey] = StatusTagDisplayName;
            // Example: resultId "r1" gives "#testmonitor/testresults/testresult/r1".
            properties[TestMonitorClientConstants.StatusTagHyperlinkKey] = "#testmonitor/testresults/testresult/" + resultId;

            return properties;
        }

        /// <summary>
        /// Builds the keyword set for the socket status tag.
        /// Start with the same keywords as the result being created,
        /// then add socket-status-tag keyword.
        /// </summary>
        /// <param name="result">The <see cref="ResultCreateRequest"/> for the result being created.</param>
        /// <returns></returns>
        private List<string> BuildSocketStatusTagKeywords(ResultCreateRequest result)
        {
            var keywords = result.Keywords != null
                ? new List<string>(result.Keywords)
                : new List<string>();

            // Stale-tag queries search for this keyword, so removing it would hide the tag from
            // MarkStaleTagsAsDisabled.
            keywords.Add(TestMonitorClientConstants.StatusTagKeywordIdentifier);
            return keywords;
        }

        /// <summary>
        /// Builds the path of the status tag for a result based off its parent system id
        /// and the index of the test socket it is running in.
        /// </summary>
        /// <param name="systemId">Id of the system.</param>
        /// <param name="testSocketIndex">The (0-based) socket index of a Result.</param>
        /// <returns>The status tag path. e.g. "abc123.TestMonitor.0.Status"</returns>
        private string BuildSocketStatusTagPath(string systemId, string testSocketIndex) =>
            $"{systemId}.TestMonitor.{testSocketIndex}.Status";

        /// <summary>
        /// Searches and disables all existing socket status tags with a socket index
        /// greater than or equal to the current count of test sockets in the system.
        /// Does not actually delete the tags to preserve their history.
        /// </summary>
        /// <param name="systemId">Id of the system, which starts the path of its tags.</param>
        /// <param name="activeTestSocketsPropertyValue">The current count of test sockets as a string.</param>
        private void MarkStaleTagsAsDisabled(string systemId, string activeTestSocketsPropertyValue)
        {
            try
            {
                // Only this system's tags with the socket-status keyword are returned.
                var tags = _tagManager.Query(systemId + ".*", new List<string>() { TestMonitorClientConstants.StatusTagKeywordIdentifier }, null);
                if (tags == null)
                {
                    return;
                }

                foreach (IList<TagData> tagList in tags)
                {
                    foreach (var tagData in tagList)
                    {
                        if (tagData.Properties == null ||
                            !tagData.Properties.TryGetValue(TestMonitorClientConstants.ResultPropertyTestSocketIndexKey, out var index))
                        {
                            // A tag without an index counts as socket 0, so it is disabled only
                            // when the socket count parses to 0 or less.
                            index = TestMonitorClientConstants.SingleThreadedPathSocketIndex;
                        }

                        // If either value fails to parse, the tag is left alone. Example: count
                        // "2" disables indices 2, 3 and up but keeps 0 and 1.
                        if (int.TryParse(activeTestSocketsPropertyValue, out var activeTestSockets) &&
                            int.TryParse(index, out var socketIndex) &&
                            socketIndex >= activeTestSockets)
                        {
                            // Disable this tag by writing a value of "Disabled"
                            var stringTagWriter = new StringTagValueWriter(_tagBuffer, tagData.Path);
                            stringTagWriter.Write(TestMonitorClientConstants.DisabledSocketStatus);
                        }
                    }
                }

                // Writes are only queued in the loop; this sends them in one batch.
                _tagBuffer.SendBufferedWrites();
            }
            catch (ApiException)
            {
            }
        }

        /// <summary>
        /// Uses update and not add here because if there was a previously skipped
        /// result and a new result is created, we need to make sure the skipped
        /// result gets disabled and the new one is set to running.
        /// </summary>
        /// <param name="newStatus">The new socket status value to write.</param>
        private void CreateOrUpdateSocketStatusTag(StatusType newStatus)
        {
            try
            {
                // The metadata update runs before the value write so that keywords and properties
                // for the new result are in place when its status arrives.
                _tagManager.Update(new[]
                {
                    new TagData(_socketStatusTagPath, DataType.String, _socketStatusTagKeywords, _socketStatusTagProperties),
                });

                _statusTagWriter.Write(newStatus.ToString());
                // The write is sent at once rather than waiting for the buffer to fill, so the
                // status shows up right away.
                _tagBuffer.SendBufferedWrites();
            }
            catch (ApiException)
            {
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls are ignored; both objects are null when the feature was off or
            // offline.
            if (disposing && !_disposed)
            {
                _tagManager?.Dispose();
                _tagBuffer?.Dispose();
                _disposed = true;
            }
        }
    }
}
