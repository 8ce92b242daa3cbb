/*
 * Sends notification emails for TestStand test sockets, and reads message templates, address
 * groups and notification strategies from a notification HTTP service into TestStand property
 * arrays. SendEmail finds the socket's reporter and can send right away, queue an Email in a
 * per-socket registry tagged with the final statuses that should trigger it, or both.
 * SendDelayedEmails later works through that socket's queue, sending each entry whose flags match
 * the final status, and then drops the queue; a reporter registration change also drops it unsent.
 * Both paths fill template fields from the reporter's current result through
 * BuildFieldReplacements, and look up the sequence-started template by name when no template id is
 * given.
 */
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using NationalInstruments.Skyline.TestMonitorClient.Extensions;
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// Instance returns InstanceInitializer.Value, and the constructor ties the delayed-email
    /// registry to reporter registration events, so queued emails live only as long as a socket's
    /// registration stays unchanged.
    /// </summary>
    public class EmailNotificationControlEndpoint : AdapterVisibleEndpoint<EmailNotificationControlEndpoint>
    {
        /// <summary>
        /// StartedAt is kept in UTC, which the literal zone suffix states.
        /// </summary>
        private const string DateTimeFormat = "MMMM dd, yyyy hh:mm:ss tt 'UTC'";
        /// <summary>
        /// Two fixed decimals for the total time, e.g. 7.1 becomes "7.10"; the separator follows
        /// the current culture because no format provider is passed.
        /// </summary>
        private const string TotalTimeFormat = "0.00";
        /// <summary>
        /// Used only as a fallback: when a caller or a queued Email has no template id, the first
        /// template whose display name equals this text exactly (ordinal, case-sensitive) is used.
        /// </summary>
        private const string SequenceStartedTemplateName = "TestStand Sequence Started Email Template";
        /// <summary>
        /// Keyed by socket number; each list holds the emails SendEmail queued for that socket, in
        /// call order, until SendDelayedEmails or a registration change removes the entry.
        /// </summary>
        private ConcurrentDictionary<int, List<Email>> _delayedEmailRegistry;
        /// <summary>
        /// Built on first use with thread-safe initialization, so one NotificationHttpApi is shared
        /// by every method here even when the first calls race.
        /// </summary>
        private Lazy<INotificationSender> _notificationApi;

        public EmailNotificationControlEndpoint()
        {
            _delayedEmailRegistry = new ConcurrentDictionary<int, List<Email>>();
            _notificationApi = new Lazy<INotificationSender>(() => new NotificationHttpApi(), true);
            // Without this subscription, emails queued for a socket would survive a change of its
            // reporter and be sent with the next reporter's result data.
            ReporterRegistry.Instance.OnRegistrationChanged += new OnRegistrationChangedHandler(OnReporterRegistrationChanged);
        }

        public static EmailNotificationControlEndpoint Instance { get { return InstanceInitializer.Value; } }

        /// <summary>
        /// Without a reporter for the socket nothing is sent or queued. The immediate send and the
        /// delayed registration are independent: a failed immediate send does not stop
        /// registration, and both can happen for one call.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "VSTHRD110:Observe result of async calls", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        public void SendEmail(int socketThread, string address, bool sendImmediately, bool sendOnPassed, bool sendOnTerminated, bool sendOnFailed, bool sendOnErrored, string templateId, string addressGroupId, string notificationStrategyId)
        {
            var reporter = ReporterRegistry.Instance.GetSocketReporter(socketThread);
            if (reporter != null)
            {
                if (sendImmediately)
                {
                    try
                    {
                        // templateId is reassigned here, so a name-resolved id also flows into the
                        // delayed registration below; when sendImmediately is false an empty id is
                        // queued and resolved at send time instead.
                        if (string.IsNullOrEmpty(templateId))
                        {
                            templateId = GetTemplateIdByName(_notificationApi.Value, SequenceStartedTemplateName);
                        }
                        var fieldReplacements = BuildFieldReplacements(reporter.GetCurrentResultData(), reporter.GetCurrentResultId(), _notificationApi.Value.ServerUri.GetLeftPart(UriPartial.Authority));
                        // The returned task is not awaited, so the catch clauses cover the
                        // template lookup, field building and anything thrown before the call
                        // hands back its task.
                        _notificationApi.Value.SendCompletionEmailAsync(new List<string> { address }, addressGroupId, templateId, notificationStrategyId, fieldReplacements);
                    }
                    catch (InvalidOperationException) { }
                    catch (HttpRequestException) { }
                }

                // E.g. sendOnPassed and sendOnFailed true give SendOnPassed | SendOnFailed; all
                // four false give None and skip registration.
                var delayedEmailOptions = ConstructOptionsEnum(sendOnPassed, sendOnTerminated, sendOnFailed, sendOnErrored);
                if (delayedEmailOptions != DelayedEmailOptions.None)
                {
                    // Result id and data are captured as they stand at this call.
                    RegisterForDelayedEmail(socketThread, reporter.GetCurrentResultId(), reporter.GetCurrentResultData(), address, templateId, addressGroupId, notificationStrategyId, delayedEmailOptions);
                }
            }
        }

        /// <summary>
        /// Blocks on GetTemplatesAsync through Task.Run(...).Result, so a service failure surfaces
        /// as an AggregateException to the caller. Each template becomes one array element holding
        /// id, name and a fixed description; the array is stored at location in the context and
        /// also returned.
        /// </summary>
        public PropertyObject GetTemplateInfo(int socketThread, string location, SequenceContext context)
        {
            // Created as an array (second argument true) that stays empty until elements are
            // inserted by offset below.
            PropertyObject templates = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, true, "", 0);
            INotificationSender api = _notificationApi.Value;
            var messageTemplates = Task.Run(() => api.GetTemplatesAsync()).Result;
            if (messageTemplates == null || !messageTemplates.Any())
            {
                // On a null or empty reply nothing is written to location, so whatever it held
                // before stays in place.
                return templates;
            }

            int offset = 0;
            foreach (var template in messageTemplates)
            {
                PropertyObject templateObject = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
                templateObject.SetValString(TestMonitorClientConstants.TemplateIdPath, PropertyOptions.PropOption_InsertIfMissing, template.Id);
                templateObject.SetValString(TestMonitorClientConstants.TemplateNamePath, PropertyOptions.PropOption_InsertIfMissing, template.DisplayName ?? string.Empty);
                // Every template gets the same fixed description text.
                templateObject.SetValString(TestMonitorClientConstants.TemplateDescriptionPath, PropertyOptions.PropOption_InsertIfMissing, "Notification Message Template");
                templates.SetPropertyObjectByOffset(offset, PropertyOptions.PropOption_InsertIfMissing, templateObject);
                offset++;
            }

            (context as PropertyObject).SetPropertyObject(location, PropertyOptions.PropOption_InsertIfMissing, templates);
            return templates;
        }

        /// <summary>
        /// Works like GetTemplateInfo, but each group element also carries its To, Cc and Bcc
        /// addresses as nested string arrays built by ConvertToPropertyObject.
        /// </summary>
        public PropertyObject GetAddressGroupInfo(int socketThread, string location, SequenceContext context)
        {
            PropertyObject addressGroups = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, true, "", 0);
            INotificationSender api = _notificationApi.Value;
            var apiAddressGroups = Task.Run(() => api.GetAddressGroupsAsync()).Result;
            if (apiAddressGroups == null || !apiAddressGroups.Any())
            {
                return addressGroups;
            }

            int groupOffset = 0;
            foreach (var group in apiAddressGroups)
            {
                PropertyObject groupObject = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
                groupObject.SetValString(TestMonitorClientConstants.AddressGroupIdPath, PropertyOptions.PropOption_InsertIfMissing, group.Id);
                groupObject.SetValString(TestMonitorClientConstants.AddressGroupNamePath, PropertyOptions.PropOption_InsertIfMissing, group.DisplayName);
                // A null address list from the group becomes an empty array rather than failing.
                PropertyObject toEmailAddresses = ConvertToPropertyObject(group.GetToAddresses(), context.Engine);
                groupObject.SetPropertyObject(TestMonitorClientConstants.AddressGroupToAddressesPath, PropertyOptions.PropOption_InsertIfMissing, toEmailAddresses);
                PropertyObject ccEmailAddresses = ConvertToPropertyObject(group.GetCcAddresses(), context.Engine);
                groupObject.SetPropertyObject(TestMonitorClientConstants.AddressGroupCcAddressesPath, PropertyOptions.PropOption_InsertIfMissing, ccEmailAddresses);
                PropertyObject bccEmailAddresses = ConvertToPropertyObject(group.GetBccAddresses(), context.Engine);
                groupObject.SetPropertyObject(TestMonitorClientConstants.AddressGroupBccAddressesPath, PropertyOptions.PropOption_InsertIfMissing, bccEmailAddresses);
                addressGroups.SetPropertyObjectByOffset(groupOffset, PropertyOptions.PropOption_InsertIfMissing, groupObject);
                groupOffset++;
            }

            (context as PropertyObject).SetPropertyObject(location, PropertyOptions.PropOption_InsertIfMissing, addressGroups);
            return addressGroups;
        }

        /// <summary>
        /// Same pattern as GetTemplateInfo; a missing name or description is stored as an empty
        /// string.
        /// </summary>
        public PropertyObject GetNotificationStrategies(int socketThread, string location, SequenceContext context)
        {
            PropertyObject notificationStategies = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, true, "", 0);
            INotificationSender api = _notificationApi.Value;
            var notificationStrategies = Task.Run(() => api.GetNotificationStrategiesAsync()).Result;
            if (notificationStrategies == null || !notificationStrategies.Any())
            {
                return notificationStategies;
            }

            int strategyOffset = 0;
            foreach (var strategy in notificationStrategies)
            {
                PropertyObject strategyObject = context.Engine.NewPropertyObject(PropertyValueTypes.PropValType_Number, false, "", 0);
                strategyObject.SetValString(TestMonitorClientConstants.NotificationStrategyIdPath, PropertyOptions.PropOption_InsertIfMissing, strategy.Id);
                strategyObject.SetValString(TestMonitorClientConstants.NotificationStrategyNamePath, PropertyOptions.PropOption_InsertIfMissing, strategy.DisplayName ?? string.Empty);
                strategyObject.SetValString(TestMonitorClientConstants.NotificationStrategyDescriptionPath, PropertyOptions.PropOption_InsertIfMissing, strategy.Description ?? string.Empty);
                notificationStategies.SetPropertyObjectByOffset(strategyOffset, PropertyOptions.PropOption_InsertIfMissing, strategyObject);
                strategyOffset++;
            }

            (context as PropertyObject).SetPropertyObject(location, PropertyOptions.PropOption_InsertIfMissing, notificationStategies);
            return notificationStategies;
        }

        /// <summary>
        /// Called with the final status of the socket's run. With no entry for the socket this does
        /// nothing; otherwise each queued email is offered that status in queue order.
        /// </summary>
        public void SendDelayedEmails(int socket, StatusType comparisonStatus)
        {
            if (_delayedEmailRegistry.TryGetValue(socket, out var emails))
            {
                if (emails != null)
                {
                    foreach (var email in emails)
                    {
                        // Each email catches its own send failures, so one failure does not stop
                        // the rest of the list.
                        SendDelayedEmail(socket, comparisonStatus, email);
                    }
                }

                // Removed only after the loop, so a second call for the same socket finds nothing
                // and sends each email at most once.
                _delayedEmailRegistry.TryRemove(socket, out _);
            }
        }

        /// <summary>
        /// Sends one queued email if its flags include the given status, filling template fields
        /// from the reporter's current result at send time.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "VSTHRD110:Observe result of async calls", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        private void SendDelayedEmail(int socket, StatusType comparisonStatus, Email email)
        {
            var reporter = ReporterRegistry.Instance.GetSocketReporter(socket);
            // If the socket's reporter is gone the email is skipped silently; the caller still
            // removes the queue.
            if (reporter == null) { return; }
            try
            {
                // The resolved id is written back into the stored Email object.
                if (string.IsNullOrEmpty(email.TemplateId))
                {
                    email.TemplateId = GetTemplateIdByName(_notificationApi.Value, SequenceStartedTemplateName);
                }
                var fieldReplacements = BuildFieldReplacements(reporter.GetCurrentResultData(), reporter.GetCurrentResultId(), _notificationApi.Value.ServerUri.GetLeftPart(UriPartial.Authority));

                // Each status checks its own flag, e.g. options SendOnPassed | SendOnFailed send
                // on FAILED but not on TERMINATED; a StatusType outside these four cases sends
                // nothing.
                switch (comparisonStatus)
                {
                    case StatusType.PASSED:
                        if (email.Options.HasFlag(DelayedEmailOptions.SendOnPassed))
                        {
                            _notificationApi.Value.SendCompletionEmailAsync(new List<string> { email.Address }, email.AddressGroupId, email.TemplateId, email.NotificationStrategyId, fieldReplacements);
                        }
                        break;
                    case StatusType.TERMINATED:
                        if (email.Options.HasFlag(DelayedEmailOptions.SendOnTerminated))
                        {
                            _notificationApi.Value.SendCompletionEmailAsync(new List<string> { email.Address }, email.AddressGroupId, email.TemplateId, email.NotificationStrategyId, fieldReplacements);
                        }
                        break;
                    case StatusType.FAILED:
                        if (email.Options.HasFlag(DelayedEmailOptions.SendOnFailed))
                        {
                            _notificationApi.Value.SendCompletionEmailAsync(new List<string> { email.Address }, email.AddressGroupId, email.TemplateId, email.NotificationStrategyId, fieldReplacements);
                        }
                        break;
                    case StatusType.ERROR:
                        if (email.Options.HasFlag(DelayedEmailOptions.SendOnErrored))
                        {
                            _notificationApi.Value.SendCompletionEmailAsync(new List<string> { email.Address }, email.AddressGroupId, email.TemplateId, email.NotificationStrategyId, fieldReplacements);
                        }
                        break;
                }
            }
            catch (InvalidOperationException) { }
            catch (HttpRequestException) { }
        }

        /// <summary>
        /// Drops the socket's queued emails without sending any of them.
        /// </summary>
        private void OnReporterRegistrationChanged(int socket)
        {
            _delayedEmailRegistry.TryRemove(socket, out _);
        }

        private void RegisterForDelayedEmail(int socket, string resultId, ResultCreateRequest result, string address, string templateId, string addressGroupId, string notificationStrategyId, DelayedEmailOptions delayedEmailOptions)
        {
            // GetOrAdd creates the list on the first registration for a socket; later SendEmail
            // calls on that socket append, and identical requests are not merged, so each is sent.
            _delayedEmailRegistry.GetOrAdd(socket, key => new List<Email>()).Add(new Email
            {
                ResultId = resultId,
                Result = result,
                Address = address,
                TemplateId = templateId,
                AddressGroupId = addressGroupId,
                NotificationStrategyId = notificationStrategyId,
                Options = delayedEmailOptions
            });
        }

        /// <summary>
        /// Combines the four booleans into flags with bitwise OR; all false leaves None.
        /// </summary>
        private DelayedEmailOptions ConstructOptionsEnum(bool sendOnPassed, bool sendOnTerminated, bool sendOnFailed, bool sendOnErrored)
        {
            var options = DelayedEmailOptions.None;
            if (sendOnPassed) { options |= DelayedEmailOptions.SendOnPassed; }
            if (sendOnTerminated) { options |= DelayedEmailOptions.SendOnTerminated; }
            if (sendOnFailed) { options |= DelayedEmailOptions.SendOnFailed; }
            if (sendOnErrored) { options |= DelayedEmailOptions.SendOnErrored; }
            return options;
        }

        /// <summary>
        /// Copies the strings into a new TestStand string array at offsets 0, 1, 2 in list order; a
        /// null list yields an empty array.
        /// </summary>
        private PropertyObject ConvertToPropertyObject(List<string> list, IEngine engine)
        {
            PropertyObject propertyObject = engine.NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0);
            int offset = 0;
            foreach (var str in list ?? Enumerable.Empty<string>())
            {
                propertyObject.SetValStringByOffset(offset, PropertyOptions.PropOption_InsertIfMissing, str);
                offset++;
            }

            return propertyObject;
        }


        /// <summary>
        /// Returns null when the service gives no list or no template matches; when several share
        /// the name, the first in the service's order wins.
        /// </summary>
        private string GetTemplateIdByName(INotificationSender notificationSender, string name)
        {
            // Runs the async call on the thread pool before blocking on GetResult, so the wait
            // does not depend on the caller's synchronization context and a failure keeps its own
            // exception type.
            return Task.Run(() => notificationSender.GetTemplatesAsync()).GetAwaiter().GetResult()
                        ?.Where(t => string.Equals(t.DisplayName, name, StringComparison.Ordinal))
                        ?.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// Maps the template field names to text from the result; a null result gives a null map,
        /// which is passed on to the send call as it is.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        private Dictionary<string, string> BuildFieldReplacements(ResultCreateRequest result, string resultId, string baseUri)
        {
            if (result == null) { return null; }
            // An empty status name falls back to the enum name, e.g. StatusType FAILED with no
            // StatusName gives "FAILED".
            string statusName = !string.IsNullOrEmpty(result.Status.StatusName) ? result.Status.StatusName : result.Status.StatusType.ToString();
            // "product" and "partNumber" both carry PartNumber. startedAt uses the full month name
            // and a 12-hour clock with AM/PM designator, taken from the current culture.
            var replacements = new Dictionary<string, string>()
            {
                { "startedAt", result.StartedAt.ToString(DateTimeFormat) },
                { "statusName", statusName },
                { "programName", result.ProgramName },
                { "id", resultId },
                { "systemId", result.SystemId },
                { "operator", result.Operator },
                { "product", result.PartNumber },
                { "partNumber", result.PartNumber },
                { "hostName", result.HostName },
                { "serialNumber", result.SerialNumber },
                { "totalTimeInSeconds", result.TotalTimeInSeconds.ToString(TotalTimeFormat) },
                { "baseUri", baseUri ?? string.Empty }
            };
            // Overwrite the standard message fields if there's a duplicate user defined property
            foreach (var property in result.Properties)
            {
                // Keys compare case-sensitively, so a property "operator" replaces the standard
                // operator field while "Operator" is added as a separate field.
                replacements[property.Key] = property.Value;
            }

            return replacements;
        }
    }
}
